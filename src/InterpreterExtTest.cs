/*
 * Extends Interpreter by overriding InitExt to register named commands. "test" logs a fixed line,
 * "coroutine_test" sets a waiting coroutine, and three lambda commands each log their first
 * argument's raw string.
 */
using System.Collections.Generic;
using Elranix;

/// <summary>
/// ;-) This class is Test Code.
/// </summary>
public class InterpreterExtTest : Elranix.Interpreter
{
 protected override void InitExt()
 {
   AddCommand("test",Command_Test); 
   AddCommand("coroutine_test",Command_CoroutineTest); 
   AddCommand("hogea",(process,args)=>{ UnityEngine.Debug.Log( args.RawString(0)); });
   AddCommand("hogeb",(process,args)=>{ UnityEngine.Debug.Log( args.RawString(0)); });
   AddCommand("hogec",(process,args)=>{ UnityEngine.Debug.Log( args.RawString(0)); });
 }

 #region EXAMPLE
 void Command_Test(Process process,ArgsStack args)
 {
   UnityEngine.Debug.Log("TEST!!!!!");
 }
 
 void Command_CoroutineTest(Process process,ArgsStack args)
 {
   // Assigning the enumerator does not run it. Its log lines come before and after a one-second
   // wait.
   process.coroutine = hogehoge();
 }

 private System.Collections.IEnumerator hogehoge()
 {
   UnityEngine.Debug.Log("START WAITING");
   yield return new UnityEngine.WaitForSeconds(1);
   UnityEngine.Debug.Log("WAIT ENDED");
 }
#endregion

}
