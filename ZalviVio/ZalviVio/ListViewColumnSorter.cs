/*
 * Comparer for sorting ListView items by the text of one subitem column. Cells that both parse as
 * doubles are ordered by value. Any other pair is ordered as strings. SortColumn and Order are set
 * by the caller before each sort and read on every comparison.
 */
using System;
using System.Collections;    // Needed to allow sort of ObjectArray via IComparer
using System.Globalization;  // Needed for CaseInsensitiveComparer object
using System.Windows.Forms;  // Needed for the ListView control

namespace ZalviVio
{
    public class ListViewColumnSorter : IComparer
    {
        private int ColumnToSort;
        private SortOrder OrderOfSort;
        private CaseInsensitiveComparer ObjectCompare;
        
        public ListViewColumnSorter()
        {

            ColumnToSort = 0;
            OrderOfSort = SortOrder.Ascending;
            ObjectCompare = new CaseInsensitiveComparer();
        }

        
        /// <summary>
        /// Both arguments must be ListViewItems, and SortColumn must be a valid subitem index for
        /// each of them. Otherwise the cast or the SubItems lookup throws.
        /// </summary>
        public int Compare(object x, object y)
        {
            int compareResult;
            ListViewItem listviewX, listviewY;
            
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;
            compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);
            double xvalue = 0;
            double yvalue = 0;

            
            // Compare the two items


            if (double.TryParse(listviewX.SubItems[ColumnToSort].Text, out xvalue) && double.TryParse(listviewY.SubItems[ColumnToSort].Text, out yvalue))
            {
                // Numeric order: "9" and "10" compare as 9 < 10, so ascending puts "9" first,
                // whereas text order would put "10" first.
                if (Order == SortOrder.Ascending)
                {
                    return xvalue.CompareTo(yvalue);
                }
                else
                {
                    return yvalue.CompareTo(xvalue);
                }


            } else
            {
                // Reached when either cell fails to parse. For example, "10" against "abc"
                // compares as text with String.CompareTo, which uses the current culture.
                string first = listviewX.SubItems[ColumnToSort].Text;
                string second = listviewY.SubItems[ColumnToSort].Text;


                if (Order == SortOrder.Ascending)
                {
                    return first.CompareTo(second);
                }
                else
                {
                    return second.CompareTo(first);
                }
            }

           
           
        }


        /// <summary>
        /// Zero-based subitem index, where 0 is the item's own text. It defaults to 0.
        /// </summary>
        public int SortColumn
        {

            set
            {
                ColumnToSort = value;
            }
            get
            {
                return ColumnToSort;
            }

        }

       
        /// <summary>
        /// Ascending keeps the comparison order and any other value reverses it. The default is
        /// Ascending.
        /// </summary>
        public SortOrder Order
        {

            set
            {
                OrderOfSort = value;
            }

            get
            {
                return OrderOfSort;
            }

        }

    }
}
