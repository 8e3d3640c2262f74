/*
 * Implements IComparer for ListView items: it compares the text of the sub-item at SortColumn with
 * the current culture's string comparison. It returns 0 when either argument is not a
 * ListViewItem.
 */
using System.Collections;
using System.Windows.Forms;

namespace ZallaVan.Module.Nebenstellen
{
    public class ListViewColumnSorter : IComparer
    {
        public int SortColumn { get; set; } = 0;
        public SortOrder Order { get; set; } = SortOrder.Ascending;

        public int Compare(object x, object y)
        {
            ListViewItem itemX = x as ListViewItem;
            ListViewItem itemY = y as ListViewItem;

            if (itemX == null || itemY == null)
                return 0;

            string textX = itemX.SubItems[SortColumn].Text;
            string textY = itemY.SubItems[SortColumn].Text;

            int result = string.Compare(textX, textY);

            // Any Order other than Ascending negates the result, so None also sorts in reverse.
            return Order == SortOrder.Ascending ? result : -result;
        }
    }
}
