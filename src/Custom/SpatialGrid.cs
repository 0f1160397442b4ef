/*
 * Uniform 2D grid that sorts MonoBehaviour entities into square cells, so overlap queries read
 * only the cells whose bounds meet a query box. Setup builds the cells from a world size and a
 * cell size, Fill replaces the contents using a caller-supplied cell test, and GetCollisions
 * gathers entities from intersecting cells. IsInitialized and IsFilled track these stages; Reset
 * clears both flags and empties the cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Custom
{
    public class SpatialGrid<T> where T : MonoBehaviour
    {
        #region Private

        private int cellSize;
        private int cellsCountX;
        private int cellsCountY;
        private Cell[,] cells;
        /// <summary>
        /// Membership is decided per cell, so one entity may be stored in several cells.
        /// </summary>
        private Func<T, Bounds, bool> isInsideCell;

        /// <summary>
        /// Shared by every grid of the same T and returned by GetCollisions, so each call clears
        /// the previous result; copy it before querying again.
        /// </summary>
        private static readonly List<T> temp = new List<T>();

        #endregion
        
        
        #region Util


        public bool IsInitialized { get; set; }

        public bool IsFilled { get; set; }

        #endregion


        #region Public

        public void Setup( int width, int height, int cellSize, Func<T, Bounds, bool> isInsideCell )
        {
            this.cellSize = cellSize;
            this.isInsideCell = isInsideCell;

            // Counts round up to cover the whole area: width 10, height 7 and cellSize 4 give 3 by
            // 2 cells spanning 12 by 8, with cell (1,0) centred at (6,2).
            cellsCountX = Mathf.CeilToInt( ( float ) width / cellSize );
            cellsCountY = Mathf.CeilToInt( ( float ) height / cellSize );

            cells = new Cell[cellsCountX, cellsCountY];
            for ( var x = 0; x < cellsCountX; x++ )
            {
                for ( var y = 0; y < cellsCountY; y++ )
                {
                    // initialize grid size
                    int posX = x * cellSize;
                    int posY = y * cellSize;
                    float halfCellSize = cellSize / 2f;
                    Vector3 center = new Vector3( posX + halfCellSize, posY + halfCellSize );
                    Vector3 size = new Vector3( cellSize, cellSize, 0 );
                    cells[x, y] = new Cell { Bounds = new Bounds( center, size ) };
                }
            }

            IsInitialized = true;
            IsFilled = false;
        }


        public void Reset()
        {
            IsInitialized = false;
            IsFilled = false;
            Clear();
        }


        public void Fill( List<T> entities )
        {
            // Fill replaces rather than appends; while the grid is not initialized, Add skips
            // every entity, yet IsFilled is still set.
            Clear();
            foreach ( var entity in entities )
            {
                Add( entity );
            }

            IsFilled = true;
        }


        private void Clear()
        {
            for ( var x = 0; x < cellsCountX; x++ )
            {
                for ( var y = 0; y < cellsCountY; y++ )
                {
                    cells[x, y].Entities.Clear();
                }
            }
        }


        private void Add( T entity )
        {
            if ( !IsInitialized )
            {
                return;
            }

            // Every cell is tested, so filling costs one isInsideCell call per entity per cell.
            for ( var x = 0; x < cellsCountX; x++ )
            {
                for ( var y = 0; y < cellsCountY; y++ )
                {
                    var cell = cells[x, y];
                    if ( isInsideCell.Invoke( entity, cell.Bounds ) )
                    {
                        cell.Entities.Add( entity );
                    }
                }
            }
        }


        private Cell GetCell( T entity )
        {
            // truncate X/Y to get cell positions
            var pos = entity.transform.position;
            // Negative positions truncate toward zero and then clamp, so entities outside the grid
            // map to the nearest edge cell.
            int x = ( int ) ( pos.x / cellSize );
            int y = ( int ) ( pos.y / cellSize );
            // clamp X/Y to the grid
            x = Mathf.Clamp( x, 0, cellsCountX - 1 );
            y = Mathf.Clamp( y, 0, cellsCountY - 1 );

            return cells[x, y];
        }


        public List<T> GetCollisions( Bounds bounds )
        {
            temp.Clear();

            if ( !IsInitialized )
            {
                return temp;
            }

            for ( var x = 0; x < cellsCountX; x++ )
            {
                for ( var y = 0; y < cellsCountY; y++ )
                {
                    var cell = cells[x, y];
                    // An entity stored in several intersecting cells is added once per such cell,
                    // so the result can hold duplicates.
                    if ( cell.Bounds.Intersects( bounds ) )
                    {
                        foreach ( var entity in cell.Entities )
                        {
                            temp.Add( entity );
                        }
                    }
                }
            }

            return temp;
        }

        #endregion


        #region Private classes

        private class Cell
        {
            public Bounds Bounds;
            public readonly List<T> Entities = new List<T>();
        }

        #endregion
    }
}
