/*
 * Holds a fixed table of display strings read by position: entries 0 to 6 are short labels for
 * statistics such as FPS, polygon count, model and particle counts, height and memory use, and the
 * later entries are multi-line sample messages.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Gauntlet
{
    static class MessageTable
    {
        /// <summary>
        /// The digit string and the sentences after it join into one element, index 7, because no
        /// comma separates them; the last entry, index 12, says it goes back to the first message,
        /// and embedded \n sequences break the lines.
        /// </summary>
        public static string[] Messages =
            {
                "FPS：",
                "ポリゴン数：",
                "モデル数：",
                "パーティクル数：",
                "高さ：",
                "使用メモリ：",
                "％",
                "0123456789" +
                "このサンプルではXNA2.0から導入された\n" +
                "プロセッサ・パラメーターを使っています。\n" +
                "MessageProcessorのMessageFilenameパラメーターに\n" +
                "好きなテキストファイル名を指定すると、\n" +
                "そのファイル内の文字をSpriteFontに変換します。",
                "ここではソースファイルであるMessageTable.csを\n" +
                "使っているので、前のサンプルよりシンプルに\n" +
                "多言語文字を表示することができます。",
                "前回のサンプルはRPGなどの大量のテキストを扱う時に\n" +
                "テキストデータ部分を圧縮したりするのに適していますが\n" +
                "「Ａボタンを押してください」といった\n" +
                "シンプルなメッセージを書くには\n" +
                "こういった簡単な手法でも良いでしょう。",
                "MessageTable.csを変更すると自動的に\n" +
                "コンテントビルドされるので、\n" +
                "頻繁に書き換えるプログラムファイルを指定するのは\n" +
                "避けたほうが良いでしょう、",
                "また、このサンプルでは指定されたファイルを\n" +
                "UTF-8として読み込むのでMessageTable.csの\n" +
                "エンコーディングはシフトJISではなく\n" +
                "UTF-8になっています。",
                "最初のメッセージに戻ります。",
            };
    }
}
