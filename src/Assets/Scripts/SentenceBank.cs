/*
 * Parses a language pack text into the static key-to-text dictionary, building a new pack on each
 * load and stopping at the first line without a key, whose 1-based line number is left in errorId.
 */
using System.Collections.Generic;

//语言包：<语系>_pack.txt，每行 键=文字，#开头为注释，文字中的\n为换行
public class SentenceBank
{
    public static SentenceBank pack = new SentenceBank();
    public static int errorId = 0;//0为成功，否则为第一个错误行的行号

    public Dictionary<string, string> sentences = new Dictionary<string, string>();

    public static void LoadData(string text)
    {
        errorId = 0;
        pack = new SentenceBank();
        // A leading byte-order mark is removed so that the first key does not start with it.
        List<string> lines = MyStrFunc.GetSplitStringByChar(text.TrimStart('\uFEFF'), '\n');
        for (int i = 1; i <= lines.Count; i++)
        {
            string line = lines[i - 1].TrimEnd('\r');
            // Blank and '#' lines are skipped but still counted, so errorId matches the file's
            // line number.
            if (line.Trim() == "" || line.StartsWith("#"))
            {
                continue;
            }
            int eqId = line.IndexOf('=');
            if (eqId <= 0)//没有=或键为空
            {
                errorId = i;
                // Lines read before the bad one stay in pack.
                return;
            }
            // The split is at the first '=', so 'a=b=c' gives key 'a' and text 'b=c'. A repeated
            // key keeps the later text.
            pack.sentences[line.Substring(0, eqId)] = line.Substring(eqId + 1).Replace("\\n", "\n");
        }
    }
}
