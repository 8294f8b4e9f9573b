/*
 * Converts chat emoticon codes such as "/::)" into bracketed labels such as "[微笑]". It can convert
 * a single code, or every code found inside a longer text. Two tables hold the same codes.
 * compareTable is filled in the constructor, keyed by the raw code, and serves exact lookups.
 * compareTable2 holds regex-escaped copies that are joined into one alternation pattern on the
 * first TransformStr call. Each regex match is then fed back through TransformBycode, so the raw
 * table decides the final text, and both tables must list a code for it to be replaced by its
 * label.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Text.RegularExpressions;

namespace NemoClient.View.Utils
{
    public class Emoji
    {
        /// <summary>
        /// Keyed by the raw code exactly as it appears in text. Dictionary.Add throws on a repeated
        /// key, so each code may be added only once. Different codes may share a label, as "/::$"
        /// and "/::&gt;" both do.
        /// </summary>
        Dictionary<string, string> compareTable = new Dictionary<string, string>();

        /// <summary>
        /// Fills only the exact-lookup table, once per instance. The regex table is not built here
        /// but lazily inside TransformStr.
        /// </summary>
        public Emoji()
        {
            #region 显示表情
            // Keys are the raw codes, including characters such as ), | and $ that are special in
            // regular expressions. Their escaped forms live separately in compareTable2.
            compareTable.Add("/::)", "[微笑]");
            compareTable.Add("/::~", "[撇嘴]");
            compareTable.Add("/::B", "[色]");
            compareTable.Add("/::|", "[发呆]");
            compareTable.Add("/:8-)", "[得意]");
            compareTable.Add("/::<", "[流泪]");
            compareTable.Add("/::$", "[憨笑]");
            compareTable.Add("/::X", "[闭嘴]");
            compareTable.Add("/::Z", "[睡]");
            compareTable.Add("/::'(", "[大哭]");
            compareTable.Add("/::-|", "[尴尬]");
            compareTable.Add("/::@", "[发怒]");
            compareTable.Add("/::P", "[调皮]");
            compareTable.Add("/::D", "[呲牙]");
            compareTable.Add("/::O", "[惊讶]");
            compareTable.Add("/::(", "[难过]");
            compareTable.Add("/::+", "[酷]");
            compareTable.Add("/:--b", "[囧]");
            compareTable.Add("/::Q", "[抓狂]");
            compareTable.Add("/::T", "[吐]");
            compareTable.Add("/:,@P", "[偷笑]");
            compareTable.Add("/:,@-D", "[愉快]");
            compareTable.Add("/::d", "[白眼]");
            compareTable.Add("/:,@o", "[傲慢]");
            compareTable.Add("/::g", "[饥饿]");
            compareTable.Add("/:|-)", "[困]");
            compareTable.Add("/::!", "[惊恐]");
            compareTable.Add("/::L", "[流汗]");
            compareTable.Add("/::>", "[憨笑]");
            compareTable.Add("/::,@", "[悠闲]");
            compareTable.Add("/:,@f", "[奋斗]");
            compareTable.Add("/::-S", "[咒骂]");
            // This code has a single character after the prefix. In compareTable2 it is written as
            // "/:\?" so the ? is matched literally rather than acting as a quantifier.
            compareTable.Add("/:?", "[疑问]");
            compareTable.Add("/:,@x", "[嘘]");
            compareTable.Add("/:,@@", "[晕]");
            compareTable.Add("/::8", "[疯了]");
            compareTable.Add("/:,@!", "[衰]");
            compareTable.Add("/:!!!", "[骷髅]");
            compareTable.Add("/:xx", "[敲打]");
            compareTable.Add("/:bye", "[再见]");
            compareTable.Add("/:wipe", "[擦汗]");
            compareTable.Add("/:dig", "[抠鼻]");
            compareTable.Add("/:handclap", "[鼓掌]");
            compareTable.Add("/:&-(", "[糗大了]");
            compareTable.Add("/:B-)", "[坏笑]");
            compareTable.Add("/:<@", "[左哼哼]");
            compareTable.Add("/:@>", "[右哼哼]");
            compareTable.Add("/::-O", "[哈欠]");
            compareTable.Add("/:>-|", "[鄙视]");
            compareTable.Add("/:P-(", "[委屈]");
            compareTable.Add("/::'|", "[快哭了]");
            compareTable.Add("/:X-)", "[阴险]");
            compareTable.Add("/::*", "[亲亲]");
            compareTable.Add("/:@x", "[吓]");
            compareTable.Add("/:8*", "[可怜]");
            compareTable.Add("/:pd", "[菜刀]");
            compareTable.Add("/:<W>", "[西瓜]");
            compareTable.Add("/:beer", "[啤酒]");
            compareTable.Add("/:basketb", "[篮球]");
            compareTable.Add("/:oo", "[乒乓]");
            compareTable.Add("/:coffee", "[咖啡]");
            compareTable.Add("/:eat", "[饭]");
            compareTable.Add("/:pig", "[猪头]");
            compareTable.Add("/:rose", "[玫瑰]");
            compareTable.Add("/:fade", "[凋谢]");
            compareTable.Add("/:showlove", "[嘴唇]");
            compareTable.Add("/:heart", "[爱心]");
            compareTable.Add("/:break", "[心碎]");
            compareTable.Add("/:cake", "[蛋糕]");
            compareTable.Add("/:li", "[闪电]");
            compareTable.Add("/:bome", "[炸弹]");
            compareTable.Add("/:kn", "[刀]");
            compareTable.Add("/:footb", "[足球]");
            compareTable.Add("/:ladybug", "[瓢虫]");
            compareTable.Add("/:shit", "[便便]");
            compareTable.Add("/:moon", "[月亮]");
            compareTable.Add("/:sun", "[太阳]");
            compareTable.Add("/:gift", "[礼物]");
            compareTable.Add("/:hug", "[拥抱]");
            compareTable.Add("/:strong", "[强]");
            compareTable.Add("/:weak", "[弱]");
            compareTable.Add("/:share", "[握手]");
            compareTable.Add("/:v", "[胜利]");
            compareTable.Add("/:@)", "[抱拳]");
            compareTable.Add("/:jj", "[勾引]");
            compareTable.Add("/:@@", "[拳头]");
            compareTable.Add("/:bad", "[差劲]");
            compareTable.Add("/:lvu", "[爱你]");
            compareTable.Add("/:no", "[No]");
            compareTable.Add("/:ok", "[OK]");
            compareTable.Add("/:love", "[爱情]");
            compareTable.Add("/:<L>", "[飞吻]");
            compareTable.Add("/:jump", "[跳跳]");
            compareTable.Add("/:shake", "[发抖]");
            compareTable.Add("/:<O>", "[怄火]");
            compareTable.Add("/:circle", "[转圈]");
            compareTable.Add("/:kotow", "[磕头]");
            compareTable.Add("/:turn", "[回头]");
            compareTable.Add("/:skip", "[跳绳]");
            compareTable.Add("/:&>", "[右太极]");
            compareTable.Add("/:#-0", "[激动]");
            compareTable.Add("/:hiphot", "[乱舞]");
            compareTable.Add("/:kiss", "[献吻]");
            compareTable.Add("/:<&", "[左太极]");
            compareTable.Add("/:oY", "[投降]");
            #endregion
        }
        /// <summary>
        /// 通过表情code转表情
        /// </summary>
        /// <param name="code">表情code</param>
        /// <returns>表情</returns>
        public string TransformBycode(string code)
        {
            // Only an exact, case-sensitive match of the whole code succeeds. For example "/::)"
            // gives "[微笑]", while " /::)" with a leading space, or an unknown code, gives an empty
            // string. TryGetValue leaves emoji null on a miss, which is why the else branch
            // returns "" explicitly. A null code makes TryGetValue throw ArgumentNullException.
            string emoji = "";
            if (compareTable.TryGetValue(code, out emoji))
                return emoji;
            else
                return "";
        }
        /// <summary>
        /// Same codes as compareTable, but with regex metacharacters such as ), |, $, (, +, ? and *
        /// escaped so each key works as a literal pattern. Only the keys are ever read; the values
        /// here are not used.
        /// </summary>
        Dictionary<string, string> compareTable2 = new Dictionary<string, string>();
        /// <summary>
        /// Holds the combined alternation once it is built. An empty string signals that
        /// compareTable2 has not yet been filled for this instance.
        /// </summary>
        string pattern = "";
        /// <summary>
        /// 把内容中的表情code显示成表情
        /// </summary>
        /// <param name="content">如果content中含有表情的code则将其转成表情</param>
        /// <returns></returns>
        public string TransformStr(string content)
        {
            // Guarding on the empty pattern limits the Add calls to the first call only. Running
            // them again would throw, because every key is already present.
            if (string.IsNullOrEmpty(pattern))
            {
                #region 替换特殊字符
                compareTable2.Add("/::\\)", "[微笑]");
                compareTable2.Add("/::~", "[撇嘴]");
                compareTable2.Add("/::B", "[色]");
                compareTable2.Add("/::\\|", "[发呆]");
                compareTable2.Add("/:8-\\)", "[得意]");
                compareTable2.Add("/::<", "[流泪]");
                compareTable2.Add("/::\\$", "[憨笑]");
                compareTable2.Add("/::X", "[闭嘴]");
                compareTable2.Add("/::Z", "[睡]");
                compareTable2.Add("/::'\\(", "[大哭]");
                compareTable2.Add("/::-\\|", "[尴尬]");
                compareTable2.Add("/::@", "[发怒]");
                compareTable2.Add("/::P", "[调皮]");
                compareTable2.Add("/::D", "[呲牙]");
                compareTable2.Add("/::O", "[惊讶]");
                compareTable2.Add("/::\\(", "[难过]");
                compareTable2.Add("/::\\+", "[酷]");
                compareTable2.Add("/:--b", "[囧]");
                compareTable2.Add("/::Q", "[抓狂]");
                compareTable2.Add("/::T", "[吐]");
                compareTable2.Add("/:,@P", "[偷笑]");
                compareTable2.Add("/:,@-D", "[愉快]");
                compareTable2.Add("/::d", "[白眼]");
                compareTable2.Add("/:,@o", "[傲慢]");
                compareTable2.Add("/::g", "[饥饿]");
                compareTable2.Add("/:\\|-\\)", "[困]");
                compareTable2.Add("/::!", "[惊恐]");
                compareTable2.Add("/::L", "[流汗]");
                compareTable2.Add("/::>", "[憨笑]");
                compareTable2.Add("/::,@", "[悠闲]");
                compareTable2.Add("/:,@f", "[奋斗]");
                compareTable2.Add("/::-S", "[咒骂]");
                compareTable2.Add("/:\\?", "[疑问]");
                compareTable2.Add("/:,@x", "[嘘]");
                compareTable2.Add("/:,@@", "[晕]");
                compareTable2.Add("/::8", "[疯了]");
                compareTable2.Add("/:,@!", "[衰]");
                compareTable2.Add("/:!!!", "[骷髅]");
                compareTable2.Add("/:xx", "[敲打]");
                compareTable2.Add("/:bye", "[再见]");
                compareTable2.Add("/:wipe", "[擦汗]");
                compareTable2.Add("/:dig", "[抠鼻]");
                compareTable2.Add("/:handclap", "[鼓掌]");
                compareTable2.Add("/:&-\\(", "[糗大了]");
                compareTable2.Add("/:B-\\)", "[坏笑]");
                compareTable2.Add("/:<@", "[左哼哼]");
                compareTable2.Add("/:@>", "[右哼哼]");
                compareTable2.Add("/::-O", "[哈欠]");
                compareTable2.Add("/:>-\\|", "[鄙视]");
                compareTable2.Add("/:P-\\(", "[委屈]");
                compareTable2.Add("/::'\\|", "[快哭了]");
                compareTable2.Add("/:X-\\)", "[阴险]");
                compareTable2.Add("/::\\*", "[亲亲]");
                compareTable2.Add("/:@x", "[吓]");
                compareTable2.Add("/:8\\*", "[可怜]");
                compareTable2.Add("/:pd", "[菜刀]");
                compareTable2.Add("/:<W>", "[西瓜]");
                compareTable2.Add("/:beer", "[啤酒]");
                compareTable2.Add("/:basketb", "[篮球]");
                compareTable2.Add("/:oo", "[乒乓]");
                compareTable2.Add("/:coffee", "[咖啡]");
                compareTable2.Add("/:eat", "[饭]");
                compareTable2.Add("/:pig", "[猪头]");
                compareTable2.Add("/:rose", "[玫瑰]");
                compareTable2.Add("/:fade", "[凋谢]");
                compareTable2.Add("/:showlove", "[嘴唇]");
                compareTable2.Add("/:heart", "[爱心]");
                compareTable2.Add("/:break", "[心碎]");
                compareTable2.Add("/:cake", "[蛋糕]");
                compareTable2.Add("/:li", "[闪电]");
                compareTable2.Add("/:bome", "[炸弹]");
                compareTable2.Add("/:kn", "[刀]");
                compareTable2.Add("/:footb", "[足球]");
                compareTable2.Add("/:ladybug", "[瓢虫]");
                compareTable2.Add("/:shit", "[便便]");
                compareTable2.Add("/:moon", "[月亮]");
                compareTable2.Add("/:sun", "[太阳]");
                compareTable2.Add("/:gift", "[礼物]");
                compareTable2.Add("/:hug", "[拥抱]");
                compareTable2.Add("/:strong", "[强]");
                compareTable2.Add("/:weak", "[弱]");
                compareTable2.Add("/:share", "[握手]");
                compareTable2.Add("/:v", "[胜利]");
                compareTable2.Add("/:@\\)", "[抱拳]");
                compareTable2.Add("/:jj", "[勾引]");
                compareTable2.Add("/:@@", "[拳头]");
                compareTable2.Add("/:bad", "[差劲]");
                compareTable2.Add("/:lvu", "[爱你]");
                compareTable2.Add("/:no", "[No]");
                compareTable2.Add("/:ok", "[OK]");
                compareTable2.Add("/:love", "[爱情]");
                compareTable2.Add("/:<L>", "[飞吻]");
                compareTable2.Add("/:jump", "[跳跳]");
                compareTable2.Add("/:shake", "[发抖]");
                compareTable2.Add("/:<O>", "[怄火]");
                compareTable2.Add("/:circle", "[转圈]");
                compareTable2.Add("/:kotow", "[磕头]");
                compareTable2.Add("/:turn", "[回头]");
                compareTable2.Add("/:skip", "[跳绳]");
                compareTable2.Add("/:&>", "[右太极]");
                compareTable2.Add("/:#-0", "[激动]");
                compareTable2.Add("/:hiphot", "[乱舞]");
                compareTable2.Add("/:kiss", "[献吻]");
                compareTable2.Add("/:<&", "[左太极]");
                compareTable2.Add("/:oY", "[投降]");
                #endregion
                // The alternatives are tried left to right at each text position, in the order the
                // keys are enumerated. Where one code is a prefix of another, the one listed first
                // wins.
                foreach (string key in compareTable2.Keys)
                {
                    pattern += key + "|";
                }
                // Drops the trailing separator and wraps all alternatives in one group; {1} just
                // means the group matches once. For example, with only the keys "/::\)" and "/::~"
                // the pattern would be "(/::\)|/::~){1}".
                pattern = "(" + pattern.TrimEnd('|') + "){1}";
            }
            // A new Regex is constructed on every call from the cached pattern string. A null
            // content makes Replace throw ArgumentNullException, and text containing no codes is
            // returned unchanged.
            Regex r = new Regex(pattern);
            string rep = r.Replace(content, (Match item) =>
            {
                // item.Value is the literal matched text, i.e. the unescaped code, which is why
                // the raw-keyed compareTable is used for the lookup. Example: "ok/::)!" becomes
                // "ok[微笑]!".
                return TransformBycode(item.Value);
            }
                );
            return rep;
        }
    }
}
