/*
 * Lays out one row of a grid of partial cells, where a cell spanning several rows shows up in each
 * of them with a count of the rows before it. Calculate finds the row height and adds it to each
 * cell's running height, and Do then places each object vertically in its cell by the row
 * alignment. Do reads the cell heights and Y, so Calculate must run and Y must be set first.
 * Vertical separators are left out of both sizing and placement.
 */
using System;
using System.Collections.Generic;
using ThrottleLibrary.model.macros;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.model.layout
{
    class Row:List<PartialCell>
    {
        RowAlignment alignment;


        public RowAlignment Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }

                int y = 0;

        public int Y
        {
            get { return y; }
            set { y = value; }
        }


        int height = 0;

        public int Height
        {
            get { return height; }
        }

        internal bool IsPageBreak = false;

        /// <summary>
        /// Only the last row of a span decides how tall the row must be: an object 50 high spanning
        /// two rows, whose first row came out 20, needs 50 - 20 = 30 here. A cell's height is
        /// zeroed on its first row so that totals from an earlier layout pass do not carry over.
        /// </summary>
        public void Calculate()
        {
            height = 0;
            foreach (PartialCell pc in this)
            {
                bool interchangeable=true;
                if (pc.Cell.Object is Separator)
                    interchangeable = ((Separator)pc.Cell.Object).Direction == Separator.HORIZONTAL;
                if (interchangeable)
                {
                    if (pc.count == 0 )
                    {
                        pc.Cell.Height= 0;
                    }
                    if (pc.Cell.Object.RowSpan == pc.count + 1)
                    {
                        height = Math.Max(height, pc.Cell.Object.Height - pc.Cell.Height);
                    }
                }
            }
            // Every cell, vertical separators included, grows by this row's height, so a spanning
            // cell ends with the sum of its rows.
            foreach (PartialCell pc in this)
            {
                pc.Cell.Height += height;
            }
        }

        public void Do()
        {
            foreach (PartialCell pc in this)
            {
                bool interchangeable = true;
                if (pc.Cell.Object is Separator)
                    interchangeable = ((Separator)pc.Cell.Object).Direction == Separator.HORIZONTAL;
                // An object is placed only from the first row of its span. Alignments other than
                // these three leave its Y unchanged.
                if (interchangeable && pc.count == 0)
                {
                    switch (Alignment)
                    {
                        case RowAlignment.Middle:
                            // With integer division a cell 40 high and an object 25 high put the
                            // object at Y + 7.
                            pc.Cell.Object.Y = Y + (pc.Cell.Height - pc.Cell.Object.Height) / 2;
                            break;
                        case RowAlignment.Top:
                            pc.Cell.Object.Y = Y;
                            break;
                        case RowAlignment.Bottom:
                            pc.Cell.Object.Y = Y + pc.Cell.Height - pc.Cell.Object.Height;
                            break;
                    }
                }
            }
        }
    }
}
