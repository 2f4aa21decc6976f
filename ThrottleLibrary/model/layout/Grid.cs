namespace ThrottleLibrary.model.layout
{
    /// <summary>
    /// Rows of cols cells. With cols 0 the rows are fixed instead: there are as many columns as it
    /// takes to hold the items in that many rows.
    /// </summary>
    public class Grid : Cols
    {
        private int rows, cols;
        private IContainer container;

        public Grid(IContainer c, int rows, int cols, int marginX, int marginY)
            : base(c, Columns(c, rows, cols), marginX, marginY)
        {
            Keep(c, rows, cols);
        }

        public Grid(IContainer c, int rows, int cols, int marginX, int marginY, IContainer page)
            : base(c, Columns(c, rows, cols), marginX, marginY, page)
        {
            Keep(c, rows, cols);
        }

        private void Keep(IContainer c, int rows, int cols)
        {
            this.rows = rows;
            this.cols = cols;
            this.container = c;
        }

        private static int Columns(IContainer c, int rows, int cols)
        {
            if (cols > 0 || rows <= 0) return cols;
            return System.Math.Max(1, (c.Items.Count + rows - 1) / rows);
        }

        public override void ResetLayout()
        {
            if (container != null)
                NumCols = Columns(container, rows, cols);
            base.ResetLayout();
        }
    }
}
