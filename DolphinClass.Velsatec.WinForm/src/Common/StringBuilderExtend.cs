using System;
using System.Text;

namespace DolphinClass.Velsatec.WinForm.Common;

public static class StringBuilderExtend
{
    /// <summary>
    /// Appends the text as one line, followed by the current time.
    /// </summary>
    public static StringBuilder AppendLineEndTime(this StringBuilder builder, string text)
    {
        return builder.AppendLine($"{text}    {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}");
    }
}
