/*
 * Lays a container's items out in rows of NumCols column spans, optionally split into pages of the
 * page's height. ResetLayout rebuilds the rows from the container's items, skipping Dummy
 * placeholders. AddItem fills rows by ColSpan, starting a new row when the count reaches NumCols
 * or at a separator or page break. DoLayout stacks the rows vertically, centring each page's rows
 * within PageHeight when paged. It then places cells left to right with MarginX and stretches
 * separators to the widest row. A call to either method during its own run is deferred until the
 * run ends, then run once more; container, page and item resizes trigger DoLayout.
 */
using System;
using System.Collections.Generic;
using ThrottleLibrary.Util;
using ThrottleLibrary.model.inst;
using ThrottleLibrary.Util.Images;
using ThrottleLibrary.model.macros;

namespace ThrottleLibrary.model.layout
{
    public class Cols : Layout
    {
        int cols=-1;
        public int NumCols
        {
            get { return cols; }
            set { cols = value; }
        }

        int marginX;
        public int MarginX
        {
            get
            {
                return marginX;
            }
            set
            {
                marginX = value;
            }
        }

        int marginY;
        public int MarginY
        {
            get
            {
                return marginY;
            }
            set
            {
                marginY = value;
            }
        }

        bool paged = false;
        public bool Paged
        {
            get
            {
                return paged;
            }
            set
            {
                paged = value;
            }
        }

        List<Row> Rows;

        /// <summary>
        /// Column spans used in the current row. Reset sets it to NumCols, so the first item opens
        /// a row.
        /// </summary>
        private int count = -1;
        int PageHeight;
        IContainer Container;
        /// <summary>
        /// Only the paged constructor follows the page's resizes to keep PageHeight current; only
        /// the unpaged one hooks the container's disposal.
        /// </summary>
        public Cols(IContainer Container, int Cols, int MarginX, int MarginY, IContainer Page)
        {
            Page.Resized += new TLResizedEventHandler(Page_Resized);

            Paged = true;
            PageHeight = Page.Height;

            init(Container, Cols, MarginX, MarginY);
        }

        void Page_Resized(RootObject sender, TLResizedEventArgs args)
        {
            PageHeight = args.New.Height;

            DoLayout();
        }

        public Cols(IContainer Container, int Cols, int MarginX, int MarginY)
        {
            Container.Disposed += new TLEventHandler(Container_Disposed);

            Paged = false;

            init(Container, Cols, MarginX, MarginY);
        }

        void Container_Disposed(RootObject sender, TLEventArgs args)
        {
            Container.Resized -= new TLResizedEventHandler(Container_Resized);
            Rows.Clear();
        }
       

        /// <summary>
        /// The value passed as Rows is stored as NumCols.
        /// </summary>
        void init(IContainer Container, int Rows, int MarginX, int MarginY)
        {
            this.NumCols = Rows;
            this.MarginX = MarginX;
            this.MarginY = MarginY;
            this.Container = Container;

            Container.Resized += new TLResizedEventHandler(Container_Resized);

            ResetLayout();
        }

        void Container_Resized(RootObject sender, TLResizedEventArgs args)
        {
            DoLayout();
        }

        bool BuildingLayout;
        bool RebuildLayout = false;

        public override void ResetLayout()
        {
            // A reset requested while one is building is remembered and run once after that build
            // finishes.
            if (BuildingLayout)
            {
                RebuildLayout = true;
                return;
            }

            BuildingLayout = true;
            count = NumCols;
            Rows = new List<Row>();

            foreach (RootObject ro in Container.Items)
            {
                if ( (ro is Dummy) == false)
                {
                    AddItem(ro);
                }
            }

            DoLayout();

            BuildingLayout = false;

            if (RebuildLayout)
            {
                RebuildLayout = false;
                ResetLayout();
            }
        }

        bool DoingLayout = false;
        bool RedoLayout = false;

        void DoLayout()
        {
            
            if (DoingLayout)
            {
                RedoLayout = true;
                return;
            }            
            DoingLayout = true;

            List<Row> rows = new List<Row>();

            /// Primera pasada. Mirar a ver si hay que arreglar la paginación
            /// 
            int pageCount = 0;
            int curHeight = 0;
            foreach (Row r in Rows)
			{
                r.Calculate();

                if (Paged)
                {
                    // A row that does not fit in the remaining page height, or that holds a page
                    // break, closes the current page, unless the page has no rows yet.
                    if (curHeight + r.Height > PageHeight || r.IsPageBreak)
	                {
		                
                        if (rows.Count > 0)
                        {
                            foreach (Row or in rows)
                            {
                                // Rows of the closed page move down by the page's offset plus half
                                // its unused height. Example: PageHeight 400, curHeight 300 and
                                // pageCount 1 shift each row by 400 + 50 = 450.
                                or.Y += pageCount * PageHeight + (PageHeight - curHeight) / 2;
                            }
                            rows.Clear();
                            curHeight = 0;
                            pageCount++;
                        }
                    }
                }

                rows.Add(r);
                // Y is relative to the page top here; the shift above makes it absolute.
                r.Y = curHeight;
                curHeight += r.Height + marginY; 
            }

            /// último quedaban elementos por reposicionar
            if (Paged)
            {
                // The last, unclosed page is shifted and centred the same way.
                foreach (Row r in rows)
                {
                    r.Y +=  pageCount * PageHeight + (PageHeight-curHeight) /2 ;
                }                
            }    
            int curWidth=0;
            int maxWidth = 0;

            foreach (Row row in Rows)
            {
                row.Do();
                curWidth = 0;
                foreach (PartialCell partialCell in row)
                {
                    // Separators take no horizontal slot; they are stretched across the widest row
                    // further down.
                    if ((partialCell.Cell.Object is model.macros.Separator) == false)
                    {
                        partialCell.Cell.Object.X = curWidth;
                        curWidth += partialCell.Cell.Object.Width + marginX;
                    }
                }

                // The trailing margin is left out: cells 100 and 80 wide with MarginX 10 give
                // curWidth 200 and a row width of 190.
                maxWidth = Math.Max(maxWidth, curWidth - marginX);
            }

            if (Rows.Count > 0)
            {
                int totalHeight = Rows[Rows.Count - 1].Y + Rows[Rows.Count - 1].Height;
            }
            
            foreach (RootObject o in Container.Items)
            {
                 if (o is model.macros.Separator)
                 {
                     model.macros.Separator sep = (model.macros.Separator)o;
                     // Every separator starts at X 0, spans the widest row and is made horizontal.
                     sep.Width = maxWidth;
                     sep.X = 0;
                     sep.Direction = ThrottleLibrary.model.macros.Separator.HORIZONTAL;
                 }
            }

            DoingLayout = false;

            if (RedoLayout)
            {
                RedoLayout = false;
                DoLayout();
            }
        }


        void AddItem(RootObject obj)
        {
            Row curRow = null;
            try
            {
                // An item with no positive span gets no cell in any row, but its span is still
                // added to the count.
                if (obj.ColSpan >0)
                {
                     
                    // The check runs before the span is added: with NumCols 3, spans 2 and 2 share
                    // one row, giving count 4, and the next item opens a new row.
                    if (count >= NumCols || obj is model.macros.Separator || obj is model.macros.PageBreak)
                    {
                        count = 0;
                        Rows.Add(new Row());
                        // A page break's row starts a new page.
                        Rows[Rows.Count - 1].IsPageBreak = obj is model.macros.PageBreak;
                    }
                    // Makes sure a row exists even when the count check did not open one.
                    if (Rows.Count == 0)
                    {
                        Rows.Add(new Row());
                    }
                    curRow = Rows[Rows.Count - 1];
                }
                count += obj.ColSpan;
                if (obj is model.macros.Separator || obj is model.macros.PageBreak)
                {
                    // A separator or page break fills its row, so the next item opens a new one.
                    count = NumCols;
                }

                Cell column = new Cell(obj);
                if (curRow != null)
                {
                    curRow.Add(new PartialCell(column, 0));
                }
                               
            }
            catch(Exception ex)
            {
                // A failure is written to debug output, and that item gets no cell.
                System.Diagnostics.Debug.WriteLine(this.count + " rows: " + this.Rows.Count);
                System.Diagnostics.Debug.WriteLine(ex);
            }

            // The resize handler is hooked even when adding the cell failed, so size changes still
            // relayout. One added by an earlier reset goes first, so it is hooked once.
            obj.Resized -= new TLResizedEventHandler(obj_Resized);
            obj.Resized += new TLResizedEventHandler(obj_Resized);
            
        }

        void obj_Resized(RootObject sender, TLResizedEventArgs args)
        {
            DoLayout();
        }

        public override void Dispose()
        {
            foreach (RootObject o in Container.Items)
            {
                o.Resized -= new TLResizedEventHandler(obj_Resized);
            }
            Container.Resized -= new TLResizedEventHandler(Container_Resized);

        }
    }

    /// <summary>
    /// Invisible, fixed-size placeholder that lets clicks through and is skipped by the layout.
    /// </summary>
    class Dummy : RootObject
    {
        public Dummy()
            : base()
        {
            ClickTransparent = true;
            this.AutoSize = false;
            Visible = false;
        }
    }

    class Cell
    {
        public RootObject Object;
        public int Height;
        public int Width;

        public Cell(RootObject Object)
        {
            Height = 0;
            Width = 0;
            this.Object = Object;
        }
    }

    class PartialCell
    {
        public Cell Cell;
        /// <summary>
        /// AddItem always creates it with 0.
        /// </summary>
        public int count;

        public PartialCell(Cell Object, int count)
        {
            this.count = count;
            this.Cell = Object;
        }
    }
   
}
