using System;
using System.Collections.Generic;

namespace RestServer.Services.Senders.SerialPortSender
{

    public class LineCutter : ILineCutter
    {

        /// <summary>
        /// Breaks a message into lines no longer than wrapLength, preferring to break at
        /// whitespace; a message that is empty after trimming gives no lines.
        /// </summary>
        public IList<string> WrapMessage(string message, int wrapLength)
        {
            var lines = new List<string>();
            message = message.Trim();

            // Each pass removes at least one character when wrapLength is positive, so the loop
            // ends; a zero or negative wrapLength is not guarded here.
            while (message.Length > wrapLength)
            {
                var line = Split(ref message, wrapLength);
                lines.Add(line);
                message = message.Trim();
            }

            if (message.Length > 0)
            {
                lines.Add(message);
            }

            return lines;
        }

        /// <summary>
        /// Cuts the first line off input and leaves the trimmed rest in it; a word longer than
        /// position with no space before it is cut hard at position.
        /// </summary>
        private static string Split(ref string input, int position)
        {
            // the position of the last space before the given position
            int lastSpace = position - 1;

            // if the given position is a character and is not a space
            if (input.Length > position && !Char.IsWhiteSpace(input[position]))
            {
                // look for the last space before the given position
                for (int i = lastSpace; i >= 0; i--)
                {
                    // Searching down to index 0 means a space anywhere earlier wins, so a line can
                    // come out much shorter than position.
                    if (Char.IsWhiteSpace(input[i]))
                    {
                        lastSpace = i;
                        break;
                    }
                }
            }

            // get the substring before the last space
            var line = input.Substring(0, lastSpace + 1).Trim();

            // substring the original string starting from the last space
            input = input.Substring(lastSpace + 1, input.Length - lastSpace - 1).Trim();

            // return the extracted line
            return line;
        }
    }
}
