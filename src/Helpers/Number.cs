using System;

namespace Template.Helpers
{
    public static class Number
    {
        /// <summary>
        /// Decimal digit of number at position, counted from the right starting at 1: position 1
        /// is the ones, 2 the tens, 3 the hundreds. For example, Digit(312, 3) is 3 and
        /// Digit(312, 1) is 2. The sign is ignored.
        /// </summary>
        public static int Digit(int number, int position)
        {
            if (position < 1)
            {
                return 0;
            }
            long value = Math.Abs((long)number);
            for (int i = 1; i < position; i++)
            {
                value /= 10;
            }
            return (int)(value % 10);
        }

        public static bool IsEven(int number)
        {
            return number % 2 == 0;
        }
    }
}
