/*
 * Supplies the icons shown for ExchangeAction, which the attribute below ties this class to. Each
 * of the four sizes is requested from IconHelper using the same R.ActionExchange resource, and a
 * fresh call is made on every property read.
 */
using System.Drawing;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.UI;
using AutoMate.Resources.Plugins.Email;

namespace AutoMate.Plugins.Email.UI.Actions
{
    [ActionPresentation(Presents = typeof(ExchangeAction))]
    public class ExchangePresentation : ActionPresentation
    {
        public override Icon ActionIcon16 { get { return IconHelper.GetSize16(R.ActionExchange); } }
        public override Icon ActionIcon32 { get { return IconHelper.GetSize32(R.ActionExchange); } }
        public override Icon ActionIcon48 { get { return IconHelper.GetSize48(R.ActionExchange); } }
        public override Icon ActionIcon64 { get { return IconHelper.GetSize64(R.ActionExchange); } }
    }
}
