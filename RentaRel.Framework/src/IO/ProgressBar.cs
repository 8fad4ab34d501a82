/*
 * Prints dots to the console as a long operation advances. InitProgress turns the total size into
 * a step size, and each DrawProgress call writes the dots needed to reach the step of the given
 * position. InitProgress must run first, since the step size starts at zero and is used as a
 * divisor.
 */
using System;

namespace RentaRel.Framework.IO
{
    /// <summary>
    /// Utility class that generates dots to data writing operation dotation.
    /// </summary>
    public class ProgressBar
    {
        #region Constructors
        /// <summary>
        /// Constructor that reuqires information of claimed final operation elements number.
        /// </summary>
        /// <param name="a_itemsLength">Number of progress items (dots).</param>
        public ProgressBar(int a_itemsLength)
        {
            m_progressItemsLength = a_itemsLength;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Method that initialize process bar with required data.
        /// </summary>
        /// <param name="a_size">Final operation size.</param>
        public void InitProgress(long a_size)
        {
            // Example: size 1000 with 50 items gives a step of 20; size 10 with 50 items gives 0,
            // raised to 1. a_itemsLength must not be zero.
            m_progressStepSize = a_size / m_progressItemsLength;
            if (m_progressStepSize == 0)
                m_progressStepSize = 1;
            // -1 makes the first call, at position 0, print one dot.
            m_progressStepPosition = -1;
        }

        /// <summary>
        /// Method that generates dots according to given position.
        /// </summary>
        /// <param name="a_position">Current operation position.</param>
        public void DrawProgress(long a_position)
        {
            // Example: with step 20, position 95 gives 4, so five dots in total have appeared. A
            // smaller position prints nothing, and position 1000 ends at 51 dots.
            int newSteps = (int)(a_position / m_progressStepSize);
            while (newSteps > m_progressStepPosition)
            {
                Console.Write(".");
                m_progressStepPosition++;
            }
        }
        #endregion

        #region Private Fields
        private int m_progressItemsLength = 0;
        private int m_progressStepPosition = 0;
        private long m_progressStepSize = 0;
        #endregion
    }
}
