/*
 * Sizes and positions one layout column of partial cells. Calculate works out the column width
 * from the cells whose span ends here and adds that width to each cell's running Width. Do then
 * places each object whose cell starts in this column inside that summed width. Because a spanned
 * cell's Width adds up across columns, Calculate must run column by column from first to last
 * before Do.
 */
using System;
using System.Collections.Generic;
using ThrottleLibrary.model;
using ThrottleLibrary.model.macros;

namespace ThrottleLibrary.model.layout {
	internal class Column:List<PartialCell> {
		private ColumnAlignment alignment = ColumnAlignment.Middle;
		internal bool IsPageBreak;
		private int x;
		private int width;
		private int minWidth;
		public ColumnAlignment Alignment {
			get {
				return alignment;
			}
			set {
				alignment = value;
			}
		}
		public int X {
			get {
				return x;
			}
			set {
				x = value;
			}
		}
		public int Width {
			get {
				return width;
			}
		}
		public int MinWidth {
			get {
				return minWidth;
			}
			set {
				minWidth = value;
			}
		}

		/// <summary>
		/// A cell that starts here (count 0) resets its Width. A cell that ends here asks only for
		/// what the earlier columns have not already given it. Example: an object 100 wide spanning
		/// two columns, after a first column 40 wide, asks this column for 60. Horizontal
		/// separators are skipped, so they do not widen the column.
		/// </summary>
		public void Calculate() {
            width = minWidth;
			foreach ( PartialCell c in this ) {
                bool doEval = true;
                if (c.Cell.Object is Separator) {
                    doEval=(c.Cell.Object as Separator).Direction == Separator.VERTICAL;
                }
                if (doEval) {
                    if (c.count == 0) {
                        c.Cell.Width=0;
                    }
                    if (c.Cell.Object.ColSpan == c.count + 1) {
                        width=Math.Max(width, c.Cell.Object.Width - c.Cell.Width);
                    }
                }
			}
			foreach ( PartialCell c in this ) {
				c.Cell.Width+=width;
			}
        }

        /// <summary>
        /// Only objects whose cell starts in this column are placed, and they use the full spanned
        /// Width. Middle example: X 10, Width 100, object 60 gives 10 + 20 = 30.
        /// </summary>
        public void Do() {
            foreach (PartialCell c in this) {
                bool doEval = true;
                if (c.Cell.Object is Separator) {
                    doEval=(c.Cell.Object as Separator).Direction == Separator.VERTICAL;
                }
                if (doEval) {
                    if (c.count == 0) {
                        switch (Alignment) {
                            case ColumnAlignment.Left:
                                c.Cell.Object.X = X;
                                break;
                            case ColumnAlignment.Right:
                                c.Cell.Object.X=X + c.Cell.Width - c.Cell.Object.Width;
                                break;
                            case ColumnAlignment.Middle:
                                c.Cell.Object.X=X + (c.Cell.Width - c.Cell.Object.Width) / 2;
                                break;
                        }
                    }
                }
            }
        }
	}
}
