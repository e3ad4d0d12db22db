// Stand-in for Tacticsoft's TableView, a UGUI list of rows filled by a data source: reloading asks
// the data source for every row's height and cell, lays the cells out top to bottom and keeps the
// cells of the previous load for reuse. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Tacticsoft
{
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);
        float GetHeightForRowInTableView(TableView tableView, int row);
        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }

    public class TableViewCell : MonoBehaviour
    {
        /// <summary>Cells with the same identifier can stand in for each other.</summary>
        public virtual string reuseIdentifier { get { return GetType().Name; } }
    }

    public class TableView : MonoBehaviour
    {
        private readonly List<TableViewCell> cells = new List<TableViewCell>();
        private readonly List<TableViewCell> reusableCells = new List<TableViewCell>();
        private float mScrollY;

        public ITableViewDataSource dataSource;

        /// <summary>The height of all rows together (no visible area is kept here).</summary>
        public float scrollableHeight { get; private set; }

        /// <summary>How far the list is scrolled down, between 0 and scrollableHeight.</summary>
        public float scrollY
        {
            get { return mScrollY; }
            set { mScrollY = Math.Max(0f, Math.Min(scrollableHeight, value)); }
        }

        /// <summary>A cell of the last load with that identifier, taken out of the reuse pool; null if none is left.</summary>
        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            TableViewCell cell = reusableCells.FirstOrDefault(c => c.reuseIdentifier == reuseIdentifier);
            if (cell != null)
            {
                reusableCells.Remove(cell);
                cell.gameObject.SetActive(true);
            }
            return cell;
        }

        public void ReloadData()
        {
            foreach (TableViewCell cell in cells)
            {
                cell.gameObject.SetActive(false);
                reusableCells.Add(cell);
            }
            cells.Clear();
            float top = 0f;
            for (int row = 0, rows = dataSource.GetNumberOfRowsForTableView(this); row < rows; row++)
            {
                float height = dataSource.GetHeightForRowInTableView(this, row);
                TableViewCell cell = dataSource.GetCellForRowInTableView(this, row);
                cell.transform.SetParent(transform);
                cell.transform.localPosition = new Vector3(0f, -top, 0f);
                cells.Add(cell);
                top += height;
            }
            scrollableHeight = top;
            scrollY = mScrollY;
        }
    }
}
