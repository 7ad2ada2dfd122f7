using UnityEngine;

namespace MathBuster2
{
    /// <summary>
    /// The operation of a question. The modes cast ints to it, so the order is fixed.
    /// </summary>
    public enum Sign
    {
        Add,
        Sub,
        Mul,
        Div,
        Squared,
        SquareRoot
    }
}
