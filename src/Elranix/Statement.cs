/*
 * Splits one tab-separated line into a command, taken from the first field, and an argument list
 * from the remaining fields; an empty line gives an empty command and no arguments.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Elranix
{
    public class Statement
    {
        string command;
        public List<Argument> args;
        Statement parent;
        List<Statement> block;

        public Statement(string line)
        {
            args = new List<Argument>();
            char[] delima = { '\t' };
            string[] sp = line.Split(delima);
            if (sp.Length == 0)
            {
                sp = new string[] { string.Empty };
            }
            command = sp[0];
            for (int i = 1; i < sp.Length; i++)
            {
                args.Add(new Argument(sp[i]));
            }
        }

        public string Command()
        {
            return command;
        }

        public int Length()
        {
            return args.Count;
        }


        /// <summary>
        /// Joins the command and its arguments with " , " for display; a statement with no
        /// arguments ends in " , ".
        /// </summary>
        public override string ToString()
        {
            List<string> arg_list = new List<string>();
            foreach (Argument arg in args)
            {
                arg_list.Add((string)arg.ToString());
            }
            return command + " , " + string.Join(" , ", arg_list.ToArray());
        }
    }
}
