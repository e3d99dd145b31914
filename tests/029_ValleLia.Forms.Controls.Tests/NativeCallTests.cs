using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Forms.Controls.Tests
{
    public class NativeCallTests
    {
        // Under Mono user32 is missing: a tree's handle and a text box's scroll position must
        // still be had (an exception inside WM_CREATE reaches Application.ThreadException).
        [Fact]
        public void ATreeHandleAndATextScrollPositionNeedNoUser32()
        {
            Exception thrown = null;
            ThreadExceptionEventHandler handler = (sender, e) => thrown = e.Exception;
            System.Windows.Forms.Application.ThreadException += handler;
            try
            {
                using var tree = new ThreeStateCheckTreeViewEx();
                tree.CreateControl();
                using var box = new TextLinkBox();
                box.CreateControl();
                box.ScrollPosition = box.ScrollPosition;
            }
            finally
            {
                System.Windows.Forms.Application.ThreadException -= handler;
            }
            Assert.Null(thrown);
        }
    }
}
