/*
 * Copies a two-dimensional array into a new one whose two dimensions both start at 0, whatever
 * bounds the source had. Example: a 3×2 array indexed 1..3 and 1..2 is copied so that source (1,1)
 * lands at (0,0) and (3,2) at (2,1). With a null array, Matrix stays null.
 */
using System.Collections.Generic;
using System.Linq;

namespace VstoJira.Api.Helpers.JiraModels
{
    /// <summary>A copy of a sheet's values (Excel hands them 1-based) with rows (X) and columns (Y) counted from 0.</summary>
    public class Matrix2D<T>
    {
        public Matrix2D(T[,] array)
        {
            if (array == null)
            {
                return;
            }
            // The source's lower bounds are the offsets added to each 0-based index.
            int rowBase = array.GetLowerBound(0), columnBase = array.GetLowerBound(1);
            Matrix = new T[array.GetLength(0), array.GetLength(1)];
            for (int row = 0; row < Matrix.GetLength(0); row++)
            {
                for (int column = 0; column < Matrix.GetLength(1); column++)
                {
                    Matrix[row, column] = array[row + rowBase, column + columnBase];
                }
            }
        }

        public T[,] Matrix { get; private set; }

        public int GetLowerBoundX()
        {
            return Matrix.GetLowerBound(0);
        }

        public int GetUpperBoundX()
        {
            return Matrix.GetUpperBound(0);
        }

        public int GetLowerBoundY()
        {
            return Matrix.GetLowerBound(1);
        }

        public int GetUpperBoundY()
        {
            return Matrix.GetUpperBound(1);
        }

        public IEnumerable<T> GetRow(int row)
        {
            // Yields the row's cells from left to right, read lazily from Matrix.
            return Enumerable.Range(0, Matrix.GetLength(1)).Select(column => Matrix[row, column]);
        }
    }
}
