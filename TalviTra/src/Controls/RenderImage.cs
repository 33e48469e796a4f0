/*
 * An Image subclass that reads its adorner layer when it is constructed and passes mouse moves on
 * to the base Image unchanged.
 */
using System.Windows.Documents;
using System.Windows.Input;

namespace TalviTra.Controls
{
    class RenderImage : System.Windows.Controls.Image
    {
        internal RenderImage()
        {
            AdornerLayer al = AdornerLayer.GetAdornerLayer(this);
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
           

        }




    }
}
