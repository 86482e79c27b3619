/*
 * On Start, registers testclass with TypeFactory and routes interpreter errors to Debug.Log. It
 * then initialises the interpreter, loads the assigned text asset and runs it.
 */
using UnityEngine;
using Elranix;

public class testclass
{
  public int hoge = 10;
  public string hage = "hagen";

  public testclass()
  {
    hoge = 0;
    hage = "hagemasen";
  }
}

public class elranix_test : MonoBehaviour {

  public Interpreter ip;
  public TextAsset text;


  void Start () 
  {
    TypeFactory.AddTypes("testclass",typeof(testclass));

    ip.onError += Debug.Log;
    ip.Init();
    ip.LoadText(text.text);
    ip.Run();
  }
}
