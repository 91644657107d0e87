using System.Collections.Generic;
using System.Text;

namespace CommonComponent
{
    /// <summary>
    /// Parses CSV text into rows of fields: fields are separated by commas, rows by line breaks;
    /// a field in double quotes may hold commas, line breaks and doubled quotes ("").
    /// </summary>
    public static class CsvParser2
    {
        public static string[][] Parse(string input)
        {
            List<string[]> rows = new List<string[]>();
            // Null or empty input gives no rows.
            if (string.IsNullOrEmpty(input))
            {
                return rows.ToArray();
            }

            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool inQuotes = false;
            bool rowHasData = false;

            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];

                if (inQuotes)
                {
                    if (c == '"')
                    {
                        // Inside quotes, "" adds one quote and skips the second. A lone quote ends
                        // quoting, and later characters join the same field, e.g. "a"b gives ab.
                        // An unclosed quote takes the rest of the input into its field.
                        if (i + 1 < input.Length && input[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else
                        {
                            inQuotes = false;
                        }
                    }
                    else
                    {
                        field.Append(c);
                    }
                    continue;
                }

                switch (c)
                {
                    case '"':
                        // A quote opens quoting anywhere in a field, not only at its start. An
                        // empty quoted field still counts as row data.
                        inQuotes = true;
                        rowHasData = true;
                        break;
                    case ',':
                        fields.Add(field.ToString());
                        field.Length = 0;
                        rowHasData = true;
                        break;
                    // Outside quotes \r is dropped, so \r\n and \n end rows alike; inside quotes
                    // it is kept.
                    case '\r':
                        break;
                    case '\n':
                        // Blank lines make no row, while a line holding only "," gives two empty
                        // fields.
                        if (rowHasData || field.Length > 0)
                        {
                            fields.Add(field.ToString());
                            rows.Add(fields.ToArray());
                        }
                        fields.Clear();
                        field.Length = 0;
                        rowHasData = false;
                        break;
                    default:
                        field.Append(c);
                        rowHasData = true;
                        break;
                }
            }

            // The last row needs no final line break.
            if (rowHasData || field.Length > 0)
            {
                fields.Add(field.ToString());
                rows.Add(fields.ToArray());
            }

            return rows.ToArray();
        }
    }
}
