/*
 * Lays out a container's items in columns. ResetLayout groups the items into Column objects and
 * subscribes to each item's resizes. DoLayout, which also runs whenever the container, the page or
 * an item resizes, stacks each column, sizes the separators, places the columns left to right, and
 * shifts each page's group to centre it. Each method uses a busy flag and a pending flag, so a
 * call that arrives during a run is deferred and repeated once at the end instead of nesting.
 */
using System;
using System.Collections.Generic;
using ThrottleLibrary.model.macros;

namespace ThrottleLibrary.model.layout
{
    /// <summary>
    /// Fills columns of rows cells from top to bottom, and the columns from left to right. Paged,
    /// the columns are split into pages of the page's width, each page centred. A separator stands
    /// alone in its column, as high as the tallest one.
    /// </summary>
    public class Rows : Layout
    {
        /// <summary>
        /// page is optional, and when it is null the columns are never split into pages.
        /// </summary>
        private IContainer container;
        private IContainer page;
        private int rows, marginX, marginY, minColWidth;
        private List<Column> columns = new List<Column>();
        /// <summary>
        /// building with rebuild, and doing with redo, are the busy and pending flags of
        /// ResetLayout and DoLayout.
        /// </summary>
        private bool building, rebuild, doing, redo;

        public Rows(IContainer c, int rows, int marginX, int marginY)
        {
            Init(c, rows, marginX, marginY);
        }

        public Rows(IContainer c, int rows, int marginX, int marginY, IContainer page)
        {
            this.page = page;
            // Page resizes also trigger a relayout, because the page width decides where pages
            // break.
            page.Resized += new TLResizedEventHandler(Relayout);
            Init(c, rows, marginX, marginY);
        }

        private void Init(IContainer c, int rows, int marginX, int marginY)
        {
            container = c;
            // Values of 0 or less become 1, so every column can hold at least one item.
            this.rows = Math.Max(1, rows);
            this.marginX = marginX;
            this.marginY = marginY;
            container.Resized += new TLResizedEventHandler(Relayout);
            ResetLayout();
        }

        public int MinColWidth
        {
            get { return minColWidth; }
            // Setting this rebuilds every column, because MinWidth is copied into a Column only
            // when the Column is created.
            set { minColWidth = value; ResetLayout(); }
        }

        public override void ResetLayout()
        {
            // A call made while a rebuild is running only sets rebuild, and the running call then
            // repeats the whole rebuild once it ends.
            if (building) { rebuild = true; return; }
            building = true;
            columns = new List<Column>();
            // Starting count at rows forces the first item to open a new column.
            int count = rows;
            foreach (RootObject ro in container.Items)
            {
                // Dummy items and items with a RowSpan of 0 or less take no place and get no
                // handler.
                if (ro is Dummy || ro.RowSpan <= 0) continue;
                bool alone = ro is Separator || ro is PageBreak;
                // With 3 rows and spans 1, 2, 1, the first item opens a column, the second brings
                // count to 3, and the third opens a new column. Spans are counted in full even
                // when they overflow: spans 2 and 2 share one column.
                if (count >= rows || alone)
                {
                    Column col = new Column();
                    col.MinWidth = minColWidth;
                    col.IsPageBreak = ro is PageBreak;
                    columns.Add(col);
                    count = 0;
                }
                columns[columns.Count - 1].Add(new PartialCell(new Cell(ro), 0));
                // Separators and page breaks set count to rows, so the next item opens a new
                // column and they stay alone in theirs.
                count = alone ? rows : count + ro.RowSpan;
                // Removing the handler before adding it keeps one subscription per item across
                // repeated rebuilds.
                ro.Resized -= new TLResizedEventHandler(Relayout);
                ro.Resized += new TLResizedEventHandler(Relayout);
            }
            DoLayout();
            building = false;
            if (rebuild) { rebuild = false; ResetLayout(); }
        }

        private void Relayout(RootObject sender, TLResizedEventArgs args)
        {
            DoLayout();
        }

        private void DoLayout()
        {
            if (doing) { redo = true; return; }
            doing = true;
            // height ends as the tallest column's content, with margins between items but none
            // after the last.
            int height = 0;
            foreach (Column col in columns)
            {
                int y = 0;
                foreach (PartialCell pc in col)
                {
                    // Separators are skipped while stacking and are sized only after every
                    // column's height is known.
                    if (pc.Cell.Object is Separator) continue;
                    pc.Cell.Object.Y = y;
                    y += pc.Cell.Object.Height + marginY;
                }
                // For items 20 and 30 high with marginY 5, y ends at 60 and height becomes 55.
                height = Math.Max(height, y - marginY);
            }
            foreach (Column col in columns)
                foreach (PartialCell pc in col)
                    if (pc.Cell.Object is Separator)
                    {
                        Separator sep = (Separator)pc.Cell.Object;
                        sep.Direction = Separator.VERTICAL;
                        sep.Y = 0;
                        sep.Height = height;
                    }

            int pageWidth = page == null ? 0 : page.Width;
            int x = 0, pageCount = 0;
            List<Column> onPage = new List<Column>();
            foreach (Column col in columns)
            {
                // Calculate runs before Width is read, so the width reflects this pass's stacking.
                col.Calculate();
                // A page closes when the next column would cross its right edge or is a page
                // break. Because onPage must be non-empty, a column wider than the page still
                // lands alone on a page.
                if (page != null && onPage.Count > 0 && (x + col.Width > pageWidth || col.IsPageBreak))
                {
                    // x includes a trailing marginX, which is added back before halving. With
                    // pageWidth 240 and two columns of 100 at marginX 10, x is 220 and the shift
                    // is (240 - 220 + 10) / 2 = 15, placing the columns at 15 and 125.
                    Center(onPage, pageCount * pageWidth + (pageWidth - x + marginX) / 2);
                    onPage.Clear();
                    x = 0;
                    pageCount++;
                }
                onPage.Add(col);
                // X is relative to the current page until Center adds that page's offset of
                // pageCount * pageWidth.
                col.X = x;
                x += col.Width + marginX;
            }
            // Without a page, the columns keep their packed positions starting at 0 and are not
            // centred.
            if (page != null)
                Center(onPage, pageCount * pageWidth + (pageWidth - x + marginX) / 2);
            // Do runs only after every column's X is final.
            foreach (Column col in columns)
                col.Do();
            doing = false;
            if (redo) { redo = false; DoLayout(); }
        }

        private static void Center(List<Column> cols, int shift)
        {
            foreach (Column col in cols)
                col.X += shift;
        }

        /// <summary>
        /// Unsubscribes from the container, the page and every item still held in a column.
        /// </summary>
        public override void Dispose()
        {
            container.Resized -= new TLResizedEventHandler(Relayout);
            if (page != null) page.Resized -= new TLResizedEventHandler(Relayout);
            foreach (Column col in columns)
                foreach (PartialCell pc in col)
                    pc.Cell.Object.Resized -= new TLResizedEventHandler(Relayout);
        }
    }
}
