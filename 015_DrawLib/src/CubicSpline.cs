/*
 * Fits a cubic spline through the points (X, Y) and either returns its coefficients for each
 * interval or evaluates it at the requested abscissas XX. Calculate builds a tridiagonal system
 * for the second derivatives at the knots, using diag_mat, DIFF_VEC and GetZeroedVector. It solves
 * that system through Math.NET matrix inversion, then derives each interval's slope and third
 * derivative. The length of Y chooses between natural ends and ends clamped to given slopes, and
 * invalid input throws CubicSpline_Exception through error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra.Double;

namespace DrawLib
{
    public class CubicSpline_Exception : Exception
    {
        public CubicSpline_Exception(string message)
            : base(message)
        {
        }
    }

    public class CubicSpline
    {
        /// <summary>
        /// Packs three bands into a dense n×n matrix: B[0] goes above the diagonal, B[1] on it and
        /// B[2] below it, and row i takes index i of each band. Needs n ≥ 2, because rows 0 and n-1
        /// are set outside the loop.
        /// </summary>
        private List<double[]> diag_mat(List<double[]> B, int n)
        {
            List<double[]> A1 = new List<double[]>();
           
            for (int j = 0; j < n; j++)
            {
                A1.Add(GetZeroedVector(n));
            }

            A1[0][0] = B[1][0];
            A1[0][1] = B[0][0];
            A1[n - 1][n - 1] = B[1][n - 1];
            A1[n - 1][n - 2] = B[2][n - 1];

            for (int i = 1; i < n - 1; i++)
            {
                A1[i][i-1] = B[2][i];
                A1[i][i] = B[1][i];
                A1[i][i+1] = B[0][i];
            }
            return A1;
        }

        /// <summary>
        /// Support C-like zero-initialize function
        /// C# zero - defaultlizes any memory 
        /// </summary>
        /// <param name="vectorLength"></param>
        /// <returns></returns>
        private double[] GetZeroedVector(int vectorLength)
        {
            double[] handler = new double[vectorLength];

            for (int j = 0; j < vectorLength; j++)
            {
                handler[j] = 0;
            }

            return handler;
        }

        /// <summary>
        /// Returns the n-1 forward differences x[i+1]-x[i], so an input of zero or one element
        /// gives an empty list.
        /// </summary>
        private List<double> DIFF_VEC(List<double> x)
        {
            int n = x.Count;
            
            List<double> b2 = new List<double>();

            for (int i = 0; i < n - 1; i++)
            {
                b2.Add(x[i + 1] - x[i]);
            }

            return b2;
        }

        /// <summary>
        /// Y holds either one value per X (natural ends) or a start slope, the n values, then an
        /// end slope. Equal neighbouring X values make a zero-width interval, and the divisions
        /// below then give infinities or NaN instead of throwing.
        /// </summary>
        public List<List<double>> Calculate(List<double> X, List<double> Y, List<double> XX = null)
        {
            
            int n = X.Count;
            if (n != Y.Count - 2 & n != Y.Count)
                error(" the length of Y has to be the (length of X)+2 or length of X");
            if (n < 2)
                error("only one value of X given , can not interpolate");
            int second_diff;
            double y1, yn;
            double[] Ytemp = GetZeroedVector(n);
            
            // In the natural case y1 and yn only feed the end entries of B3, and those entries are
            // zeroed later.
            if (Y.Count == X.Count)
            {
                second_diff = 1;
                y1 = 0; yn = 0;
                for (int i = 0; i < n; i++)
                {
                    Ytemp[i] = Y[i];
                }

            }
            else { second_diff = 0; y1 = Y[0]; yn = Y[Y.Count-1];
                for (int i = 1; i < n+1; i++)
                {
                    Ytemp[i-1] = Y[i];
                }
            
            }

            if (X.Count != Ytemp.Length)
            {
                error("X and Y are different size");
            }
            

            // s[i] is the width of interval i-1 for i = 1..n-1, with zeros at s[0] and s[n]. This
            // padding lets s2[i] = s[i]+s[i+1], the combined width around knot i, also work at
            // both ends (s2[0] = s[1]).
            double[] s = GetZeroedVector(n+1);
            s[1] = 0; s[n] = 0;
            List<double> s1 = DIFF_VEC(X);
            for (int i = 1; i < n; i++)
            {
                s[i] = s1[i-1];
            }
            double[] s2 = GetZeroedVector(n);
            for (int i = 0; i < n ; i++)
            {
                s2[i]=s[i]+s[i+1];
            }
            // A11, the 2s and A13 become AA's upper, main and lower bands. Only AA's transpose is
            // solved below, and its row i reads s[i]/s2[i], 2, s[i+1]/s2[i].
            double[] A11 = GetZeroedVector(n);
            for (int i = 1; i < n ; i++)
            {
                A11[i-1]=s[i]/s2[i];
            }
            double[] A1 = GetZeroedVector(n);
            for (int i = 0; i < n ; i++)
            {
                A1[i]=2;
            }
            double[] A13 = GetZeroedVector(n);
            for (int i = 1; i < n ; i++)
            {
                A13[i]=s[i]/s2[i-1];
            }

            List<double[]> A1a = new List<double[]>();
            A1a.Add(A11);
            A1a.Add(A1);
            A1a.Add(A13);

            List<double[]> AA = diag_mat(A1a, n);
            List<double> d1 = DIFF_VEC(Ytemp.ToList());
            // B11 holds each interval's chord slope, and B1 frames those slopes with y1 and yn.
            // B3[i] = 6·(slope right of knot i − slope left of it)/s2[i] then forms the right-hand
            // side.
            double[] B11 = GetZeroedVector(n-1);
            for (int i = 1; i < n ; i++)
            {
                B11[i-1]=d1[i-1]/s[i];
            }
            double[] B1 = GetZeroedVector(n+1);
            B1[0] = y1; B1[n] = yn;
            for (int i = 1; i < n; i++)
            {
                B1[i] = B11[i - 1];
            }
            List<double> d5 = DIFF_VEC(B1.ToList());
            double[] B3 = GetZeroedVector(n);
            for (int i = 0; i < n; i++)
            {
                B3[i]=6*d5[i]/s2[i];
            }
            // With both end values of B3 zero and AA[1][0] and AA[n-2][n-1] cleared, the first and
            // last rows of the transposed system become 2·M = 0.
            if (second_diff == 1)
            {
                B3[0]=0; B3[n-1]=0;
                AA[1][0]=0 ; AA[n-2][n-1]=0;
            }
            // mat1 = AA·AAᵀ and mat2 = AAᵀ·mat1⁻¹, so mat3 = mat2ᵀ·B3. For an invertible AA this
            // equals the solution M of AAᵀ·M = B3, the second derivative at each knot.
            double[,] trans_AA = new double [n,n] ;
            for (int i = 0; i < n ; i++)
            {
                for (int j = 0; j < n ; j++)
                {
                    trans_AA[j,i] = AA[i][j];
                }
            }


            MathNet.Numerics.LinearAlgebra.Double.DenseMatrix mat1 = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(n, n);
            for (int row = 0; row < n ; row++)
            {
                for (int i = 0; i < n; i++)
                {
                    mat1[row, i] = 0 ;
                }    
            }
            for (int j = 0; j < n ; j++)
            {
                for (int k = 0; k < n ; k++)
                {
                    double sum = 0 ;
                    for (int i = 0; i < n ; i++)
                    {
                        sum+= trans_AA[i,j]*AA[k][i];
                    }
                    mat1[j,k] = sum ;
                }
            }

            MathNet.Numerics.LinearAlgebra.Matrix<double> inv_mat1 = mat1.Inverse();


            MathNet.Numerics.LinearAlgebra.Double.DenseMatrix mat2 = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(n, n);
            for (int row = 0; row < n ; row++)
            {
                for (int i = 0; i < n; i++)
                {
                    mat2[row, i] = 0 ;
                }    
            }
            for (int j = 0; j < n ; j++)
            {
                for (int k = 0; k < n ; k++)
                {
                    double sum = 0 ;
                    for (int i = 0; i < n ; i++)
                    {
                        sum+= inv_mat1[i,j]* trans_AA[k,i];
                    }
                    mat2[k,j] = sum ;
                }
            }
            List<double> mat3 = new List<double>();
            for (int j = 0; j < n ; j++)
            {
                double sum = 0;
                for (int i = 0; i < n; i++)
                {
                    sum+=mat2[i,j]*B3[i];
                }
                mat3.Add(sum);
            }
            // c is each interval's third derivative, and d is the slope at its left knot. Example
            // with natural ends, X = {0,1,2} and Y = {0,1,0}: B3 = {0,−6,0}, M = {0,−3,0}, c =
            // {−3,3} and d = {1.5,0}. Interval 0 is then 1.5t − 0.5t³, which gives 1 at t = 1.
            List<double> d13 = DIFF_VEC(mat3);
            double[] c = GetZeroedVector(n-1);
            for (int i = 0; i < n-1; i++)
            {
                c[i] = d13[i] / s[i+1];
            }
            double[] d = GetZeroedVector(n-1);
            for (int m = 0; m < n-1; m++)
            {
                d[m]=B11 [m]-s[m+1]*(mat3[m]/3+mat3[m+1]/6);
            }
            List<List<double>> to_return = new List<List<double>>();


            // Without XX the result is four lists of n-1 entries: value, slope, second and third
            // derivative at each left knot, in the form y = a + b·t + M/2·t² + c/6·t³.
            if (XX == null)
            {
                List<double> to_return1 = new List<double>();
                for (int test_i = 0; test_i < Ytemp.Length - 1; test_i++)
                {
                    to_return1.Add(Ytemp[test_i]);
                }
                to_return.Add(to_return1);

                List<double> to_return2 = new List<double>();
                for (int test_i = 0; test_i < d.Length; test_i++)
                {
                    to_return2.Add(d[test_i]);
                }
                to_return.Add(to_return2);


                List<double> to_return4 = new List<double>();
                for (int test_i = 0; test_i < Ytemp.Length - 1; test_i++)
                {
                    to_return4.Add(mat3[test_i]);
                }
                to_return.Add(to_return4);

                List<double> to_return5 = new List<double>();
                for (int test_i = 0; test_i < c.Length; test_i++)
                {
                    to_return5.Add(c[test_i]);
                }
                to_return.Add(to_return5);

                return to_return;
            }


                // Each XX point inside some [X[j], X[j+1]) is evaluated once. The output is
                // ordered by interval and then by position in XX, and points outside [X[0],
                // X[n-1]) are dropped. In the example, XX = {0.5} gives 0.6875.
                List<double> YY = new List<double>();
                int len_XX = XX.Count;
                for (int j = 0; j <X.Count - 1  ; j++)
                {
                    for (int k = 0; k < len_XX ; k++)
                    {
                        if (XX[k] < X[j + 1] && XX[k] >= X[j])
                        {
                            double temp = Ytemp[j] + d[j] * (XX[k] - X[j]) + mat3[j] / 2 * Math.Pow(XX[k] - X[j], 2) + c[j] / 6 * Math.Pow(XX[k] - X[j], 3);
                            YY.Add(temp);
                        }
                    }
                }

                // The last knot's value is always appended. In the clamped layout it sits at
                // Y.Count-2, because the final entry is the end slope.
                if (X.Count == Y.Count) { YY.Add(Y[Y.Count - 1]); }
                else { YY.Add(Y[Y.Count - 2]); }

                to_return.Add(YY);

                return to_return;
        }
        private void error(string errStr)
        {
            throw new CubicSpline_Exception(errStr);
        }

    }
}
