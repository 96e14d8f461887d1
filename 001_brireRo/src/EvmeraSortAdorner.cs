using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace brireRo
{
    /// <summary>
    /// Draws the sort arrow at the right end of a list column header: pointing up for ascending,
    /// down for descending.
    /// </summary>
    public class EvmeraSortAdorner : Adorner
    {
        private static readonly Geometry AscendingArrow = Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        private static readonly Geometry DescendingArrow = Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

        public ListSortDirection Direction { get; private set; }

        public EvmeraSortAdorner(UIElement element, ListSortDirection direction)
            : base(element)
        {
            Direction = direction;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // A header narrower than 20 pixels has no room for the arrow.
            if (AdornedElement.RenderSize.Width < 20)
                return;

            drawingContext.PushTransform(new TranslateTransform(AdornedElement.RenderSize.Width - 15, (AdornedElement.RenderSize.Height - 5) / 2));
            drawingContext.DrawGeometry(Brushes.Black, null, Direction == ListSortDirection.Ascending ? AscendingArrow : DescendingArrow);
            drawingContext.Pop();
        }
    }
}
