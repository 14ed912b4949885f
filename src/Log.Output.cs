namespace USBtoI2C
{
    public partial class Log
    {
        public partial class CLogOutput
        {
            /// <summary>
            /// Appends text to the ring buffer: to the current line, or as a new line when the
            /// previous append ended one. The oldest lines are overwritten once the buffer is full.
            /// </summary>
            public void AppendLine(string line, bool newLine)
            {
                // CurrentNewLine is what the previous append asked for.
                if (CurrentNewLine)
                {
                    lastActiveLine++;
                    // Wraps to slot 0; fFull then means every slot holds a line and the oldest is
                    // the one after lastActiveLine.
                    if (lastActiveLine == strLog.Length)
                    {
                        lastActiveLine = 0;
                        fFull = true;
                    }
                    strLog[lastActiveLine] = line;
                }
                else
                    strLog[lastActiveLine] += line;

                CurrentNewLine = newLine;
            }
        }
    }
}
