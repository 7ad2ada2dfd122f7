/*
 * Checks the practice question makers through PracticeProbe, a subclass that opens them up. Over
 * hundreds of seeded draws, each sign must give whole operands and a whole, non-negative answer
 * that fits its sign. It must be shown in that sign's format, and its drawn numbers must cover the
 * range [Low, High] with both ends inclusive. The remaining tests cover a range starting at 0 and
 * showing no question.
 */
using System.Collections.Generic;
using System.Linq;
using MathBuster2;
using UnityEngine;
using Xunit;

public class QuestionTests
{
    const int Low = 2;
    const int High = 6;

    /// <summary>
    /// Test helper: the Practice mode with its question makers opened up.
    /// </summary>
    public class PracticeProbe : GameplayMode_Practice
    {
        public QuestionHelper Make(Sign sign, int low, int high)
        {
            switch (sign)
            {
                case Sign.Add: return FindAddition(low, high);
                case Sign.Sub: return FindSubtraction(low, high);
                case Sign.Mul: return FindMultiplication(low, high);
                case Sign.Div: return FindDivision(low, high);
                case Sign.Squared: return FindSquared(low, high);
                // Every other sign, SquareRoot included, goes to FindSquareRoot.
                default: return FindSquareRoot(low, high);
            }
        }

        public string Show(QuestionHelper question)
        {
            return GetQuestionString(question);
        }
    }

    static PracticeProbe NewProbe()
    {
        return new GameObject("Probe").AddComponent<PracticeProbe>();
    }

    [Theory]
    [InlineData(Sign.Add, "{0} + {1}")]
    [InlineData(Sign.Sub, "{0} - {1}")]
    [InlineData(Sign.Mul, "{0} x {1}")]
    [InlineData(Sign.Div, "{0} / {1}")]
    [InlineData(Sign.Squared, "{0}²")]
    [InlineData(Sign.SquareRoot, "√{0}")]
    public void QuestionsHaveWholeNonNegativeAnswersFromOperandsInRange(Sign sign, string shown)
    {
        UnityEngine.Random.seed = 1234;
        var probe = NewProbe();
        // The numbers the maker draws from [Low, High], one list per operand: over many questions
        // each stays in range and reaches both ends (the upper bound is inclusive).
        var drawn = new[] { new List<int>(), new List<int>() };

        for (int i = 0; i < 300; i++)
        {
            var q = probe.Make(sign, Low, High);
            int a = (int)q.Question.x, b = (int)q.Question.y;
            Assert.Equal(sign, q.Sign);
            // Comparing each cast back against the float checks that the operands are whole
            // numbers.
            Assert.Equal(a, q.Question.x);
            Assert.Equal(b, q.Question.y);
            Assert.True(q.Answer >= 0);
            Assert.Equal(string.Format(shown, a, b), probe.Show(q));

            switch (sign)
            {
                case Sign.Add:
                    Assert.Equal(a + b, q.Answer);
                    drawn[0].Add(a); drawn[1].Add(b);
                    break;
                case Sign.Sub:
                    Assert.Equal(a - b, q.Answer);
                    drawn[0].Add(a); drawn[1].Add(b);
                    break;
                case Sign.Mul:
                    Assert.Equal(a * b, q.Answer);
                    drawn[0].Add(a); drawn[1].Add(b);
                    break;
                case Sign.Div:
                    // For division the range holds for the quotient and divisor, not the dividend
                    // shown. For example, 4 and 3 give "12 / 3" with the answer 4.
                    Assert.Equal(a, q.Answer * b);
                    drawn[0].Add(q.Answer); drawn[1].Add(b);
                    break;
                case Sign.Squared:
                    Assert.Equal(a * a, q.Answer);
                    drawn[0].Add(a);
                    break;
                case Sign.SquareRoot:
                    // Square root likewise draws its answer from the range and shows its square.
                    // For example, 5 gives "√25".
                    Assert.Equal(q.Answer * q.Answer, a);
                    drawn[0].Add(q.Answer);
                    break;
            }
        }

        // Squared and SquareRoot fill only the first list, so the empty second one is skipped.
        foreach (var operand in drawn.Where(d => d.Count > 0))
        {
            Assert.Equal(Low, operand.Min());
            Assert.Equal(High, operand.Max());
        }
    }

    [Fact]
    public void SubtractionAndDivisionStayWholeAndNonNegativeFromZero()
    {
        UnityEngine.Random.seed = 99;
        var probe = NewProbe();

        for (int i = 0; i < 200; i++)
        {
            // With 0 as the low end, subtraction still never goes below zero and the divisor is
            // never 0, so every answer stays whole.
            var sub = probe.Make(Sign.Sub, 0, 3);
            Assert.True(sub.Question.x >= sub.Question.y);
            var div = probe.Make(Sign.Div, 0, 3);
            Assert.True(div.Question.y >= 1);
            Assert.Equal(div.Question.x, div.Answer * div.Question.y);
        }
    }

    [Fact]
    public void NoQuestionShowsAsEmptyText()
    {
        // A null question is shown as empty text.
        Assert.Equal(string.Empty, NewProbe().Show(null));
    }
}
