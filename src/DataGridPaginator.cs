namespace NorlaDor
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Documents;

    /// <summary>
    /// This class implements a paginator for printing the data grid values.
    /// </summary>
    internal class DataGridPaginator : DocumentPaginator
    {
        /// <summary>
        /// Holds number of rows per page.
        /// </summary>
        private int rowsPerPage;

        /// <summary>
        /// Holds page size.
        /// </summary>
        private Size pageSize;

        /// <summary>
        /// Holds number of rows.
        /// </summary>
        private int rows;

        /// <summary>
        /// Holds the array containing grid data.
        /// </summary>
        private string[][] data;

        /// <summary>        
        /// Initializes a new instance of the DataGridPaginator class.
        /// </summary>
        /// <param name="rows">Rows value.</param>
        /// <param name="data">Grid data.</param>
        /// <param name="pageSize">Size of the page.</param>
        internal DataGridPaginator(int rows, string[][] data, Size pageSize)
        {
            this.rows = rows;
            this.data = data;
            this.PageSize = pageSize;
        }

        /// <summary>
        /// Gets document page.
        /// </summary>
        /// <param name="pageNumber">Current page number.</param>
        /// <returns>Returns document page.</returns>
        public override DocumentPage GetPage(int pageNumber)
        {
            int startRow = this.rowsPerPage * pageNumber;
            DataGridRow root = new DataGridRow(startRow, Math.Min(this.rowsPerPage, this.rows - startRow), this.data) { Width = this.PageSize.Width, Height = this.PageSize.Height };
            root.Measure(this.PageSize);
            root.Arrange(new Rect(new Point(0, 0), this.PageSize));

            return new DocumentPage(root);
        }

        /// <summary>
        /// Gets the value of IsPageCountValid property.
        /// </summary>
        /// <value>Returns a value indicating isPageCountValid property.</value>
        public override bool IsPageCountValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the value of PageCount property.
        /// </summary>
        /// <value>Returns a value containing page count.</value>
        public override int PageCount
        {
            get
            {
                return (int)Math.Ceiling((double)this.rows / this.rowsPerPage);
            }
        }

        /// <summary>
        /// Gets and sets the value of PageSize property.
        /// </summary>
        public override Size PageSize
        {
            get
            {
                return this.pageSize;
            }

            set
            {
                // Store size value.
                this.pageSize = value;

                // Calculate rows per page.
                this.rowsPerPage = DataGridRow.RowsPerPage(this.PageSize.Height);

                // Check that at least one row fits on a page.
                Debug.Assert(this.rowsPerPage > 0, "Can't print anything if you can't fit a row on a page");
            }
        }

        /// <summary>
        /// Gets Source property value.
        /// </summary>
        public override IDocumentPaginatorSource Source
        {
            get
            {
                return null;
            }
        }
    }
}
