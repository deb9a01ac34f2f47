/*
 * Builds a cached table of integer strings so that callers can look up a number's text without
 * formatting it each time.
 */
namespace Haiku.Engine
{
    public class StringManager
    {
        private static StringManager instance = new StringManager();
        private string[] intStrings;

        public static StringManager Instance
        {
            get
            {
                return StringManager.instance;
            }
        }

        private StringManager()
        {
        }

        /// <summary>
        /// Fills indexes 0 to maxValue - minValue; index i - minValue holds the text of i. For
        /// example, minValue -5 and maxValue 5 give 11 entries, with "-5" at index 0 and "0" at
        /// index 5.
        /// </summary>
        public void AllocateIntegerStrings( int minValue, int maxValue )
        {
            intStrings = new string[maxValue - minValue + 1];
            for (int i = minValue; i <= maxValue; i++)
            {
                intStrings[i - minValue] = i.ToString();
            }
        }

        /// <summary>
        /// Stays null until AllocateIntegerStrings has run, and each later call replaces the whole
        /// array.
        /// </summary>
        public string[] IntStrings
        {
            get { return intStrings; }
        }
        
    }
}
