/*
 * Represents a recognised word with an occurrence count, a weight and a language-token flag. A
 * list type groups such words under an optional flag. isEqual scores how alike two words are.
 */
namespace com.obrivia.ids {
    [System.Serializable]
    public class VoiceWord {
        public int Occurrences;
        public string Word = "";

        public float Weight = 1.0f;

        public bool LanguageToken;

        public VoiceWord() {
        }

        public VoiceWord(string w) {
            Word = w;
        }


        /// <summary>
        /// Returns 1 for a case-insensitive match. Otherwise it returns the shared
        /// leading-character count divided by the longer length, zeroed when 0.5 or less: help vs
        /// hello gives 3/5 = 0.6, and cat vs cart gives 2/4 = 0.5, so 0.
        /// </summary>
        public float isEqual(VoiceWord w) {
            if (w.Word.Equals(Word, System.StringComparison.OrdinalIgnoreCase)) {
                return 1;
            }

            string wx = w.Word.ToLower();
            string tx = Word.ToLower();

            int min, max;
            if (wx.Length > tx.Length) {
                min = tx.Length;
                max = wx.Length;
            } else {
                min = wx.Length;
                max = tx.Length;
            }

            int i = 0;
            for (i = 0; i < min; i++) {
                if (!wx[i].Equals(tx[i])) {
                    break;
                }
            }
            float ff = (float)((float)i / (float)max);

            if (i == 0 || ff <= 0.5)
                return 0;
            else
                return ff;
        }
    }

    class VoiceWordList {
        public bool optional;
        public System.Collections.Generic.List<VoiceWord> WList=new System.Collections.Generic.List<VoiceWord>();

    }
}
