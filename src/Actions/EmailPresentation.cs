/*
 * Supplies the email action's icons at 16, 32, 48 and 64 pixels for the UI. Every size is cut from
 * the one ActionEmail resource by IconHelper. The ActionPresentation attribute binds this class to
 * EmailAction.
 */
using System.Drawing;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.UI;
using AutoMate.Resources.Plugins.Email;
using R = AutoMate.Resources.Plugins.Email.R;

namespace AutoMate.Plugins.Email.UI.Actions
{
    [ActionPresentation(Presents = typeof(EmailAction))]
    public class EmailPresentation : ActionPresentation
    {
        /// <summary>
        /// Each icon getter calls IconHelper anew on every read and keeps no cached copy.
        /// </summary>
        public override Icon ActionIcon16
        {
            get { return IconHelper.GetSize16(R.ActionEmail); }
        }

        public override Icon ActionIcon32
        {
            get { return IconHelper.GetSize32(R.ActionEmail); }
        }

        public override Icon ActionIcon48
        {
            get { return IconHelper.GetSize48(R.ActionEmail); }
        }

        public override Icon ActionIcon64
        {
            get { return IconHelper.GetSize64(R.ActionEmail); }
        }
    }
}
