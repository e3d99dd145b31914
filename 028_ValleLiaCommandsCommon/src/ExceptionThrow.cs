/*
 * A command that accepts any selection when initialized and throws a general Exception with a
 * fixed message as soon as it starts.
 */
using System;

namespace ValleLia.Commands.Common
{
    public class ExceptionThrow : Command
    {
        public ExceptionThrow()
            : base()
        {

        }


        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }


        public override void OnStart()
        {
            throw new Exception("アプリケーションエラーTEST");
        }
    }
}
