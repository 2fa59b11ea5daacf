/*
 * Tree node that pairs its display text with a CalData and a CalCtrl, which the constructor stores
 * in public fields.
 */
using System;
using System.Windows.Forms;

namespace Ralronix.CLR.UI.ClrCtrls
{
    class CalTreeNode : TreeNode
    {
        public CalData CalData;
        public CalCtrl CalCtrl;

        public CalTreeNode(String str, CalData calData, CalCtrl calCtrl)
            : base(str)
        {
            CalData = calData;
            CalCtrl = calCtrl;
        }
    }
}
