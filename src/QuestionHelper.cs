using UnityEngine;

namespace MathBuster2
{
    /// <summary>
    /// One question: its operands (x, y), its operation and its whole-number answer.
    /// </summary>
    public class QuestionHelper
    {
        public Vector2 Question { get; private set; }
        public Sign Sign { get; private set; }
        public int Answer { get; private set; }

        public QuestionHelper(Vector2 question, Sign sign, int answer)
        {
            Question = question;
            Sign = sign;
            Answer = answer;
        }
    }
}
