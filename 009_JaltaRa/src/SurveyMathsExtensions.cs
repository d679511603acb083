namespace JaltaRa
{
    /// <summary>
    /// The SurveyMaths tests in the form some callers write them, on the value itself
    /// (radius.iszero(), v1.issamepoint(v2)). They stay plain static methods in SurveyMaths,
    /// because files that import it with "using static" call them by the simple name.
    /// </summary>
    public static class SurveyMathsExtensions
    {
        public static bool iszero(this double a)
        {
            return SurveyMaths.iszero(a);
        }

        public static bool issamepoint(this double a, double b)
        {
            return SurveyMaths.issamepoint(a, b);
        }

        public static bool isequal(this double a, double b)
        {
            return SurveyMaths.isequal(a, b);
        }
    }
}
