/*
 * Pairs a label with an underline sprite and keeps the underline as wide as the text actually
 * printed.
 */
using Engine.Platform.Unity.NGUI;

namespace Game.Bacon.View.Information
{
    public class UnderLineLabel : InteractionView
    {
        public UILabel label;
        public UISprite underLine;

        public UnderLineLabel() 
        {
        }

        public void SetText(string text)
        {
            SetText(label, text);
        }

        public void SetText(UILabel label, string text)
        {
            if (label != null)
            {
                label.text = text;
                // printedSize.x is truncated to int, so text 123.7 units wide gets an underline
                // 123 wide.
                SetUnderLineWidth((int)label.printedSize.x);
            }
        }

        public void SetUnderLineWidth(int w)
        {
            if (underLine != null)
            {
                underLine.width = w;
            }
        }
    }
}
