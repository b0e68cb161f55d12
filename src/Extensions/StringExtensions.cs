using System.Text;

namespace JALNERO.Extensions.String
{
    public static class StringExtensions
    {
        /// <summary>
        /// Splits a camel case name into capitalised words, e.g. "selectAdd" gives "Select Add"
        /// and "zoomIn2" gives "Zoom In 2". A run of capitals stays one word: "openUIPanel" gives
        /// "Open UI Panel".
        /// </summary>
        public static string CamelCaseToTitleCase(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            StringBuilder sb = new StringBuilder(input.Length + 8);
            sb.Append(char.ToUpperInvariant(input[0]));
            for (int i = 1; i < input.Length; i++)
            {
                char c = input[i];
                char prev = input[i - 1];
                bool next = i + 1 < input.Length && char.IsLower(input[i + 1]);
                bool wordStart = (char.IsUpper(c) && (char.IsLower(prev) || char.IsDigit(prev) || (char.IsUpper(prev) && next)))
                    || (char.IsDigit(c) && !char.IsDigit(prev));
                if (wordStart && prev != ' ')
                {
                    sb.Append(' ');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
