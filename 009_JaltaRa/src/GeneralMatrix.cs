using System;

namespace JaltaRa
{
    /// <summary>
    /// A small dense matrix of doubles, rows by columns, with the calls SurveyMaths.PlaneIntersect
    /// and its callers make: build from rows, read and write elements, and solve A * X = B for a
    /// square A by LU decomposition with partial pivoting.
    /// </summary>
    public class GeneralMatrix
    {
        private double[][] A;
        private int m;
        private int n;

        /// <summary>
        /// Takes the rows as given (not copied); every row must have the length of the first.
        /// </summary>
        public GeneralMatrix(double[][] A)
        {
            m = A.Length;
            n = A[0].Length;
            this.A = A;
        }

        public GeneralMatrix(int m, int n)
        {
            this.m = m;
            this.n = n;
            A = new double[m][];
            for (int i = 0; i < m; i++)
            {
                A[i] = new double[n];
            }
        }

        /// <summary>
        /// An m by n matrix of values in [0, 1).
        /// </summary>
        public static GeneralMatrix Random(int m, int n)
        {
            System.Random random = new System.Random();
            GeneralMatrix result = new GeneralMatrix(m, n);
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    result.A[i][j] = random.NextDouble();
                }
            }
            return result;
        }

        public double GetElement(int i, int j)
        {
            return A[i][j];
        }

        public void SetElement(int i, int j, double s)
        {
            A[i][j] = s;
        }

        /// <summary>
        /// Returns X with this * X = B for a square matrix; B needs as many rows as this has. This
        /// matrix is left unchanged. A singular matrix throws.
        /// </summary>
        public GeneralMatrix Solve(GeneralMatrix B)
        {
            // LU decomposition of a copy, rows swapped into piv.
            double[][] LU = new double[m][];
            for (int i = 0; i < m; i++)
            {
                LU[i] = (double[])A[i].Clone();
            }
            int[] piv = new int[m];
            for (int i = 0; i < m; i++)
            {
                piv[i] = i;
            }
            for (int k = 0; k < n; k++)
            {
                int p = k;
                for (int i = k + 1; i < m; i++)
                {
                    if (Math.Abs(LU[i][k]) > Math.Abs(LU[p][k]))
                    {
                        p = i;
                    }
                }
                if (p != k)
                {
                    double[] row = LU[p]; LU[p] = LU[k]; LU[k] = row;
                    int t = piv[p]; piv[p] = piv[k]; piv[k] = t;
                }
                if (LU[k][k] == 0.0)
                {
                    throw new SystemException("Matrix is singular.");
                }
                for (int i = k + 1; i < m; i++)
                {
                    LU[i][k] /= LU[k][k];
                    for (int j = k + 1; j < n; j++)
                    {
                        LU[i][j] -= LU[i][k] * LU[k][j];
                    }
                }
            }

            // Forward then back substitution for each column of B.
            GeneralMatrix X = new GeneralMatrix(m, B.n);
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < B.n; j++)
                {
                    X.A[i][j] = B.A[piv[i]][j];
                }
            }
            for (int k = 0; k < n; k++)
            {
                for (int i = k + 1; i < n; i++)
                {
                    for (int j = 0; j < B.n; j++)
                    {
                        X.A[i][j] -= X.A[k][j] * LU[i][k];
                    }
                }
            }
            for (int k = n - 1; k >= 0; k--)
            {
                for (int j = 0; j < B.n; j++)
                {
                    X.A[k][j] /= LU[k][k];
                }
                for (int i = 0; i < k; i++)
                {
                    for (int j = 0; j < B.n; j++)
                    {
                        X.A[i][j] -= X.A[k][j] * LU[i][k];
                    }
                }
            }
            return X;
        }
    }
}
