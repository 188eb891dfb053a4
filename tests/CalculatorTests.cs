/*
 * Checks Calculator and ValuesOperator against fixed inputs, including how null operands and
 * values of mismatched types are handled.
 */
using Kernel.Data;
using Xunit;

namespace Kernel.Tests
{
    public class CalculatorTests
    {
        [Fact]
        public void NumericHelpersGiveTheirCommentsExamples()
        {
            // The next grid value lies strictly above the input: 3.2 rounds up to 3.5, but 3.5
            // itself moves on to 4.0.
            Assert.Equal(3.5, Calculator.GetNextGridValue(3.2, 0.5), 6);
            Assert.Equal(4.0, Calculator.GetNextGridValue(3.5, 0.5), 6);
            Assert.Equal(250.0, Calculator.GetStepSize(0, 1000, 7), 6);
            Assert.Equal(15.0, Calculator.LinearInterpolation(0, 10, 10, 20, 5), 6);
            // Sub treats a null operand as zero on either side, while Mul gives null if either
            // side is null.
            Assert.Equal(-2.0, Calculator.Sub(null, 2.0));
            Assert.Equal(1.0, Calculator.Sub(3.0, 2.0));
            Assert.Equal(3.0, Calculator.Sub(3.0, null));
            Assert.Null(Calculator.Mul(null, 2.0));
            Assert.Equal(6.0, Calculator.Mul(3.0, 2.0));
            // Sum keeps the operand type (long + long gives 5L), returns the other value when one
            // side is null, and gives null for strings.
            Assert.Equal(5L, ValuesOperator.Sum(2L, 3L));
            Assert.Equal(7, ValuesOperator.Sum(null, 7));
            Assert.Equal(6.0, ValuesOperator.Mul(2.0, 3.0));
            Assert.Null(ValuesOperator.Sum("a", "b"));
        }
    }
}
