/*
 * Builds rich-text help for script functions in an NRtfTree RtfDocument, whose RTF string is read
 * through Rtf. The Append overloads start a new paragraph and the AddText overloads continue the
 * current one, and all of them end in the four-argument AddText, which styles a run and can centre
 * it between dashes. AddDescription lays out a FunctionDescription as a title, a description and
 * signature lines, with the layout chosen by its Level. Each run overwrites the style flags and
 * colour of one shared textFormat before adding its text. Clear starts a new empty document.
 */
using System;
using System.Drawing;
using Net.Sgoliver.NRtfTree.Util;

namespace Valberio.Lansatix.Wpf.Scripting
{
  /// <summary>
  /// Carries the pieces of one help entry. Level decides which of the other fields AddDescription
  /// reads.
  /// </summary>
  public struct FunctionDescription
  {
    public enum typeDescription
    {
      SimpleDescription,
      FunctionCommandAndReturn,
      FunctionCommandAndQueryOverload
    }

    private readonly string title;
    private readonly string description;
    private string returnType;
    private string commandDescription;
    /// <summary>
    /// Flat list of type and name pairs, e.g. {"int","x","string","s"}, which renders as "int x,
    /// string s". AddDescription reads indexes ii and ii+1, so the count must be even.
    /// </summary>
    private string[] argTypeName;
    private string queryDescription;
    private typeDescription level;
    public string Title { get { return title; } }
    public string Description { get { return description; } }
    public string ReturnType { get { return returnType; } set { returnType = value; } }
    public string CommandDescription { get { return commandDescription; } set { commandDescription = value; } }
    public string[] ArgTypeName { get { return argTypeName; } set { argTypeName = value; } }
    public string QueryDescrition { get { return queryDescription; } set { queryDescription = value; } }
    public typeDescription Level { get { return level; } set { level = value; } }

    public FunctionDescription(typeDescription level, string title, string description, string queryDescription, string returnType, string commandDescription, string[] argTypeName)
    {
      this.level = level;
      this.title = title;
      this.description = description;
      this.returnType = returnType;
      this.commandDescription = commandDescription;
      this.queryDescription = queryDescription;
      this.argTypeName = argTypeName;
    }
  }

  public class HelpText
  {
    /// <summary>
    /// Total character width that a CenterPad line is padded to with dashes.
    /// </summary>
    private const int decorationWidth = 133;
    private RtfDocument rtf;
    public string Rtf => rtf.Rtf;
    /// <summary>
    /// One instance is reused for every run. AddText resets Bold, Italic, Underline and Color on
    /// each call, so only the font and size set in the constructor carry over.
    /// </summary>
    private readonly RtfCharFormat textFormat;
    private readonly bool showTitle;
    private readonly Color colorBodyText = Color.FromArgb(60, 60, 60);

    public HelpText()
    {
      rtf = new RtfDocument();

      textFormat = new RtfCharFormat
      {
        Font = "Microsoft Sans Serif",
        Size = 10,
      };
    }

    /// <summary>
    /// Only the document is replaced. textFormat keeps the style of the last run, but the next
    /// AddText overwrites it anyway.
    /// </summary>
    public void Clear()
    {
      rtf = new RtfDocument();
    }

    /// <summary>
    /// Opens a new paragraph first, so the text starts on its own line. The AddText overloads
    /// append to whatever paragraph is current.
    /// </summary>
    public void Append(string text, FontStyle fontStyle, Color color, Decoration decoration)
    {
      rtf.AddNewParagraph();

      AddText(text, fontStyle, color, decoration);
    }

    public void Append(string text, FontStyle fontStyle, Color color)
    {
      Append(text, fontStyle, color, Decoration.None);
    }

    public void Append(string text, FontStyle fontStyle)
    {
      Append(text, fontStyle, Color.Black);
    }

    public void Append(string text, Decoration decoration)
    {
      Append(text, FontStyle.Regular, Color.Black, decoration);
    }

    public void Append(string text, Color color)
    {
      Append(text, FontStyle.Regular, color);
    }

    public void Append(string text)
    {
      Append(text, Color.Black);
    }

    public void AddText(string text, FontStyle fontStyle, Color color, Decoration decoration)
    {
      // Each style bit is tested on its own, so a combined value such as Bold | Italic sets both
      // flags. A style that is not passed is switched off.
      if ((fontStyle & FontStyle.Bold) != 0)
      {
        textFormat.Bold = true;
      }
      else
      {
        textFormat.Bold = false;
      }

      if ((fontStyle & FontStyle.Italic) != 0)
      {
        textFormat.Italic = true;
      }
      else
      {
        textFormat.Italic = false;
      }

      if ((fontStyle & FontStyle.Underline) != 0)
      {
        textFormat.Underline = true;
      }
      else
      {
        textFormat.Underline = false;
      }

      textFormat.Color = color;

      if (decoration != Decoration.None)
      {
        if (decoration == Decoration.CenterPad)
        {
          // Example: 10 characters leave 123 dashes to place. Because 123 is odd, 61 go on the
          // left and 62 on the right, for 133 characters in all. Text of 132 or more characters
          // leaves a count of 1 or less, so it is written unpadded.
          var centerPadCount = decorationWidth - text.Length;
          if (centerPadCount > 1)
          {
            // The remainder is 0 or 1. On an odd count it puts the extra dash on the right side.
            var pad1 = centerPadCount % 2;
            string s1;
            string s2;
            if (pad1 == 0)
            {
              s1 = GetRepeatingString("-", centerPadCount / 2);
              s2 = GetRepeatingString("-", centerPadCount / 2);
            }
            else
            {
              s1 = GetRepeatingString("-", (int)Math.Floor(centerPadCount / 2d));
              s2 = GetRepeatingString("-", (int)Math.Floor(centerPadCount / 2d) + pad1);
            }
            text = s1 + text + s2;
          }
        }
      }

      rtf.AddText(text, textFormat);
    }

    /// <summary>
    /// Builds count copies of s. A count of zero or less returns the empty string.
    /// </summary>
    private string GetRepeatingString(string s, int count)
    {
      var t = "";
      for (var i = 0; i < count; i++)
      {
        t += s;
      }

      return t;
    }

    public void AddText(string text, FontStyle fontStyle, Color color)
    {
      AddText(text, fontStyle, color, Decoration.None);
    }

    public void AddText(string text, FontStyle fontStyle)
    {
      AddText(text, fontStyle, Color.Black);
    }

    public void AddText(string text, Decoration decoration)
    {
      AddText(text, FontStyle.Regular, Color.Black, decoration);
    }

    public void AddText(string text, Color color)
    {
      AddText(text, FontStyle.Regular, color);
    }

    public void AddText(string text)
    {
      AddText(text, FontStyle.Regular);
    }

    /// <summary>
    /// Writes "returnType Name(arg1, arg2)" as one paragraph, with the return and argument types in
    /// colorArgments. The description goes in dark gray in the next paragraph. An empty argParam
    /// gives "()".
    /// </summary>
    public void AddDescription(string PrototypeName, string PrototypeDescription, string argReturn, string[] argParam, Color colorArgments)
    {
      AddText(argReturn, FontStyle.Regular, colorArgments);
      AddText(" ");
      AddText(PrototypeName, FontStyle.Bold, Color.Black);
      AddText("(");
      // A comma goes only between arguments, never after the last one.
      for (var i = 0; i < argParam.Length; i++)
      {
        AddText(argParam[i], FontStyle.Regular, colorArgments);
        if (i < argParam.Length - 1)
          AddText(", ");
      }
      AddText(")");
      rtf.AddNewParagraph();
      AddText(PrototypeDescription, FontStyle.Regular, Color.DarkGray);
    }

    public void AddDescription(string FunctionName, string Description)
    {
      AddText(FunctionName, FontStyle.Bold, Color.Black);
      rtf.AddNewParagraph();
      AddText(Description, FontStyle.Regular, Color.Black);
    }

    /// <summary>
    /// Values of Level other than the three handled here write nothing.
    /// </summary>
    public void AddDescription(FunctionDescription value)
    {
      if (value.Level == FunctionDescription.typeDescription.SimpleDescription)
      {
        // Titles are underlined and placed in their own paragraph only when showTitle is true.
        if (showTitle)
        {
          AddText(value.Title, FontStyle.Underline, Color.Black);
          rtf.AddNewParagraph();
        }

        AddText(value.Description, FontStyle.Regular, colorBodyText);
      }
      else if (value.Level == FunctionDescription.typeDescription.FunctionCommandAndReturn)
      {
        if (showTitle)
        {
          AddText(value.Title, FontStyle.Underline, Color.Black);
          rtf.AddNewParagraph();
        }

        AddText(value.Description, FontStyle.Regular, colorBodyText);

        rtf.AddNewParagraph();
        rtf.AddNewParagraph();

        // This layout writes a signature only when both the query and the command text are
        // present. The query text goes under the signature, and the command text follows after a
        // blank line.
        if (value.QueryDescrition != null && value.CommandDescription != null)
        {
          AddText(value.ReturnType, FontStyle.Bold, Color.Blue);
          AddText(" ", FontStyle.Bold, Color.Blue);
          AddText(value.Title, FontStyle.Bold, Color.Black);
          AddText("(");
          if (value.ArgTypeName != null)
          {
            for (int ii = 0; ii < value.ArgTypeName.Length; ii += 2)
            {
              AddText(value.ArgTypeName[ii], FontStyle.Bold, Color.Blue);
              AddText(" ");
              AddText(value.ArgTypeName[ii + 1], FontStyle.Bold, Color.Black);
              // ii equals Length - 2 only on the last pair, so no comma follows it.
              if (ii != value.ArgTypeName.Length - 2)
                AddText(", ");
            }
          }
          AddText(")");

          rtf.AddNewParagraph();
          AddText(value.QueryDescrition, FontStyle.Regular, colorBodyText);

          rtf.AddNewParagraph();
          rtf.AddNewParagraph();

          AddText(value.CommandDescription, FontStyle.Regular, colorBodyText);
        }
      }
      else if (value.Level == FunctionDescription.typeDescription.FunctionCommandAndQueryOverload)
      {
        if (showTitle)
        {
          AddText(value.Title, FontStyle.Underline, Color.Black);
          rtf.AddNewParagraph();
        }

        AddText(value.Description, FontStyle.Regular, colorBodyText);

        rtf.AddNewParagraph();
        rtf.AddNewParagraph();

        // The overload layout writes a getter-style "ReturnType Title()" when query text exists,
        // then a setter-style "void Title(args)" when command text exists. Either block can appear
        // without the other.
        if (value.QueryDescrition != null)
        {
          AddText(value.ReturnType, FontStyle.Bold, Color.Blue);
          AddText(" ", FontStyle.Bold, Color.Blue);
          AddText(value.Title, FontStyle.Bold, Color.Black);
          AddText("()");

          rtf.AddNewParagraph();

          AddText(value.QueryDescrition, FontStyle.Regular, colorBodyText);

          rtf.AddNewParagraph();
          rtf.AddNewParagraph();
        }

        if (value.CommandDescription != null)
        {
          AddText("void ", FontStyle.Bold, Color.Blue);
          AddText(value.Title, FontStyle.Bold, Color.Black);
          AddText("(");
          if (value.ArgTypeName != null)
          {
            for (int ii = 0; ii < value.ArgTypeName.Length; ii += 2)
            {
              AddText(value.ArgTypeName[ii], FontStyle.Bold, Color.Blue);
              AddText(" ");
              AddText(value.ArgTypeName[ii + 1], FontStyle.Bold, Color.Black);
              if (ii != value.ArgTypeName.Length - 2)
                AddText(", ");
            }
          }
          AddText(")");

          rtf.AddNewParagraph();
          AddText(value.CommandDescription, FontStyle.Regular, colorBodyText);
        }      
      }
    }
  }
}
