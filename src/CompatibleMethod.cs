/*
 * Declares bit-flag enums for placing text and for number formatting, plus a StringBuilder helper.
 * Each Alignment flag is a distinct power of two, so a composite is one horizontal flag ORed with
 * one vertical flag; for example TopRight is Top 8 | Right 2 = 10 and Center is 32 | 4 = 36.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Gauntlet
{
    [Flags]
    public enum Alignment
    {
        None = 0,
        Left = 1,
        Right = 2,
        HorizontalCenter = 4,
        Top = 8,
        Bottom = 16,
        VerticalCenter = 32,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        TopCenter = Top | HorizontalCenter,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,
        BottomCenter = Bottom | HorizontalCenter,
        CenterLeft = VerticalCenter | Left,
        CenterRight = VerticalCenter | Right,
        Center = VerticalCenter | HorizontalCenter,
    }

    [Flags]
    public enum AppendNumberOptions
    {
        None = 0,
        PositiveSign = 1,
        NumberGroup = 2,
    }

    public static class StringBuilderExtensions
    {
        /// <summary>
        /// Appends the number in decimal digits, as AppendNumberOptions.None formats it.
        /// </summary>
        public static StringBuilder AppendNumber(this StringBuilder builder, int number)
        {
            // AppendNumber takes no options argument, so it never adds a plus sign or group
            // separators; negative numbers keep their leading minus from Append(int).
            return builder.Append(number);
        }
    }
}
