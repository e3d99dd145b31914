/*
 * Turns a free-text search into DataTable filter conditions, runs them over the property texts of
 * drawing and reference entities, and groups the entities found by the values of the data link key
 * properties. DataLinkGetSearchWordSQL first adds wildcards for the match type (CreateSearchKey)
 * and then parses the text (ConvertSQLWhere). It fills two parallel lists: at each index whereKeys
 * holds a filter text (or "" for a bracket or OR) and whereTypes holds "(", ")", "|" (or "" for a
 * condition). SearchEntities evaluates each filter against one database's entities.
 * GetDataLinkSearchResult, GetDataLinkEntityPerKey and GetDataLinkElBoardsPerKey then turn the
 * hits into a DataLinkKeyCategorize. SortDataLinkKeyCategorize orders that result by board order
 * or by property values.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System.Collections.Generic;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// 検索文字列をSQLの条件キーと条件種別に変換する
        /// </summary>
        /// <param name="findText">検索文字列</param>
        /// <param name="whereKeys">条件キー</param>
        /// <param name="whereTypes">条件種別</param>
        public void ConvertSQLWhere(string findText, List<string> whereKeys, List<string> whereTypes)
        {
            // Full-width quote marks become ASCII ones, so the single IndexOf search below finds
            // every kind of quote.
            string text = findText.Replace("”", "\"").Replace("“", "\"");
            string converted = "";
            var quotedWords = new List<string>();

            // 引用符で囲まれた語を退避する
            int start = text.IndexOf("\"");
            // Each quoted phrase is cut out and replaced by a numbered placeholder. For example, a
            // "b c" d becomes a  <＜<0>＞>  d, with quotedWords[0] = "b c". The phrase therefore
            // escapes the splitting, padding, lower-casing and keyword mapping below, keeps its
            // spaces and case, and is put back whole at the end.
            while (start >= 0)
            {
                int end = text.IndexOf("\"", start + 1);
                if (start > 0)
                {
                    converted += text.Substring(0, start);
                }
                // The placeholder carries the index of the phrase in quotedWords. It is padded
                // with spaces so that Split(' ') yields it as a word of its own.
                converted += " <＜<" + quotedWords.Count + ">＞> ";
                // An unclosed quote gives end = -1. The phrase then runs to the end of the text:
                // for x "y, start 2 and length 4 give the phrase "y".
                if (start > end)
                {
                    end = text.Length;
                }
                quotedWords.Add(text.Substring(start + 1, end - start - 1));
                // When the closing quote is the last character, or the quote was unclosed (end ==
                // Length), the rest is empty. This also keeps Substring from being called past the
                // end.
                if (end + 1 < text.Length)
                {
                    text = text.Substring(end + 1);
                }
                else
                {
                    text = "";
                }
                start = text.IndexOf("\"");
            }
            // The text after the last quote, or the whole text when it has no quotes.
            converted += text;

            // "=" and the brackets are padded with spaces so that a=b or (a) split into separate
            // words. Full-width forms are turned into ASCII ones first, so both are handled.
            converted = converted.Replace("＝", "=").Replace("=", " = ");
            converted = converted.Replace("（", "(").Replace("(", " ( ");
            converted = converted.Replace("）", ")").Replace(")", " ) ");
            converted = converted.Replace("\u3000", " ");
            // AND words are simply dropped, so consecutive conditions are left side by side. OR
            // becomes the "|" marker. Only forms with a space on both sides match, so a keyword at
            // the very start or end of the text is not replaced.
            converted = converted.Replace(" ＡＮＤ ", " ").Replace(" ａｎｄ ", " ").Replace(" Ａｎｄ ", " ");
            converted = converted.Replace(" AND ", " ").Replace(" and ", " ").Replace(" And ", " ");
            converted = converted.Replace(" ＯＲ ", " | ").Replace(" ｏｒ ", " | ").Replace(" Ｏｒ ", " | ");
            converted = converted.Replace(" OR ", " | ").Replace(" or ", " | ").Replace(" Or ", " | ");
            converted = converted.Replace("％", "%");
            // A trailing name with no value, such as "color =", gets "%" so that its value matches
            // anything.
            if (converted.EndsWith(" = "))
            {
                converted += "%";
            }

            // Each word is looked up by its lower-cased form, first in the English
            // PartsSearchKeyword list and then in the Japanese one. A hit is replaced by the
            // list's value; otherwise the lower-cased word is kept. Lower-casing also matches the
            // property names, which SearchEntities stores in lower case.
            var primaryKeywords = Application.get_ValueLists(SpotPartsTreeLanguage.EN)["PartsSearchKeyword"];
            var secondaryKeywords = Application.get_ValueLists(SpotPartsTreeLanguage.JP)["PartsSearchKeyword"];

            var words = new List<string>();
            foreach (string word in converted.Split(' '))
            {
                // Runs of spaces, which the padding above often creates, leave empty entries after
                // Split. These are skipped.
                if (string.IsNullOrEmpty(word))
                {
                    continue;
                }
                string lower = word.ToLower();
                string value = primaryKeywords.get_ValueOfName(lower);
                if (string.IsNullOrEmpty(value))
                {
                    value = secondaryKeywords.get_ValueOfName(lower);
                    if (string.IsNullOrEmpty(value))
                    {
                        value = lower;
                    }
                }
                words.Add(value);
            }

            // Builds the flat key/type entries, with brackets and OR as structure entries.
            ConvertSQLWhere(0, words, whereKeys, whereTypes);

            // 連続する"="をまとめる
            for (int index = whereKeys.Count - 1; index > 0; index--)
            {
                // For example, "a = = b" keeps a single "=". The loop walks backwards so that
                // RemoveAt does not shift entries still to be checked. Both lists are cut together
                // to stay aligned.
                if (whereKeys[index] == "=" && whereKeys[index - 1] == "=")
                {
                    whereKeys.RemoveAt(index);
                    whereTypes.RemoveAt(index);
                }
            }

            // Turns each condition entry into filter text. For keys [color, =, red%], index 0 is
            // skipped because "=" follows it. At index 1 the "=" takes in both neighbours and
            // blanks them, giving Item LIKE 'color' AND Value LIKE 'red%'. Index 2 is then skipped
            // because it is empty.
            for (int index = 0; index < whereKeys.Count; index++)
            {
                // Skips structure entries and keys already taken into an "=" condition.
                if (whereTypes[index] != "" || whereKeys[index] == "")
                {
                    continue;
                }
                // A word just before "=" is left for the "=" entry, which takes it in as the
                // property name.
                if (index + 1 < whereKeys.Count && whereKeys[index + 1] == "=")
                {
                    continue;
                }

                var parts = new List<string>();
                parts.Add(whereKeys[index]);
                if (whereKeys[index] == "=")
                {
                    // A neighbour is taken in only if it is a condition entry. When "=" stands
                    // next to a bracket, OR or the start of the list, the name is left out, and
                    // GetSQLWhereText then filters on the value alone. A missing value becomes
                    // "%".
                    if (index > 0 && whereTypes[index - 1] == "")
                    {
                        parts.Insert(0, whereKeys[index - 1]);
                        whereKeys[index - 1] = "";
                    }
                    if (index + 1 < whereTypes.Count && whereTypes[index + 1] == "")
                    {
                        parts.Add(whereKeys[index + 1]);
                        whereKeys[index + 1] = "";
                    }
                }
                // A lone word becomes Value LIKE 'word', which matches that text in any property.
                whereKeys[index] = GetSQLWhereText(parts.ToArray());
            }

            // 空の条件を削除し、退避した語を戻す
            for (int index = whereKeys.Count - 1; index >= 0; index--)
            {
                // Drops the entries blanked by the pairing above, keeping both lists aligned.
                if (whereKeys[index] == "" && whereTypes[index] == "")
                {
                    whereKeys.RemoveAt(index);
                    whereTypes.RemoveAt(index);
                    continue;
                }
                // The placeholders are restored only in condition entries. The phrase goes back
                // with its original case and any "=", brackets or AND/OR it held, so it is
                // searched as one literal value.
                if (whereTypes[index] == "")
                {
                    for (int wordIndex = 0; wordIndex < quotedWords.Count; wordIndex++)
                    {
                        whereKeys[index] = whereKeys[index].Replace("<＜<" + wordIndex + ">＞>", quotedWords[wordIndex]);
                    }
                }
            }

            if (Application.Debug)
            {
                // The debug output shows the converted text, then each entry: OR entries as a
                // marker, bracket entries by their type, and conditions by their filter text.
                Application.Message.Debug(string.Format("\n\n<検索>\n「{0}」", converted));
                for (int index = 0; index < whereKeys.Count; index++)
                {
                    if (whereTypes[index] == "|")
                    {
                        Application.Message.Debug("\u3000\u3000\u3000ＯＲ");
                    }
                    else if (whereKeys[index] == "")
                    {
                        Application.Message.Debug(" ｛  " + whereTypes[index]);
                    }
                    else
                    {
                        Application.Message.Debug("\t" + whereKeys[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the words, from index on, into the condition lists: "(" , ")" and "|" (OR) become
        /// structure entries (an empty key, the word as type), every other word, "=" included, a
        /// condition entry (the word as key, an empty type). A bracket's words are taken by a
        /// nested call, which returns after its ")"; the index after the last word taken is
        /// returned.
        /// </summary>
        private int ConvertSQLWhere(int index, List<string> words, List<string> whereKeys, List<string> whereTypes)
        {
            // A "(" with no ")" after it reads on to the end of the words.
            while (index < words.Count)
            {
                // The index is advanced past the word before it is dispatched. A nested call
                // therefore starts just after its "(", and the value returned is the index after
                // the ")".
                string word = words[index++];
                if (word == "(")
                {
                    whereKeys.Add("");
                    whereTypes.Add("(");
                    index = ConvertSQLWhere(index, words, whereKeys, whereTypes);
                }
                else if (word == ")")
                {
                    whereKeys.Add("");
                    whereTypes.Add(")");
                    return index;
                }
                else if (word == "|")
                {
                    whereKeys.Add("");
                    whereTypes.Add("|");
                }
                else
                {
                    whereKeys.Add(word);
                    whereTypes.Add("");
                }
            }
            return index;
        }

        /// <summary>
        /// One condition as a filter of the search table (columns Item: the property name in lower
        /// case, Value: its text): "name = value" matches the value of that property, a single
        /// word any property's value. "%" is the wildcard the search key put in; a missing value
        /// matches any.
        /// </summary>
        private string GetSQLWhereText(string[] parts)
        {
            // Only the first "=" splits the parts. Words before it are joined as the property
            // name, and words after it as the value.
            int equal = System.Array.IndexOf(parts, "=");
            if (equal < 0)
            {
                // Without "=", the joined words must match some property's value in any row. For
                // example, ["%lamp%"] gives Value LIKE '%lamp%'.
                return "Value LIKE '" + EscapeSQLLikeText(string.Join(" ", parts)) + "'";
            }
            string item = equal > 0 ? string.Join(" ", parts, 0, equal) : "";
            // For ["=", "x"], item is "" and only Value LIKE 'x' is produced. For ["color", "="],
            // the value becomes "%".
            string value = equal + 1 < parts.Length ? string.Join(" ", parts, equal + 1, parts.Length - equal - 1) : "%";
            string text = "Value LIKE '" + EscapeSQLLikeText(value) + "'";
            if (item != "")
            {
                // The name and value tests are joined by AND within one row, so both must hold for
                // the same property of an entity.
                text = "Item LIKE '" + EscapeSQLLikeText(item) + "' AND " + text;
            }
            return text;
        }

        /// <summary>The text inside a LIKE pattern: quotes doubled, the DataTable's other wildcard and brackets taken literally; "%" stays a wildcard.</summary>
        private static string EscapeSQLLikeText(string text)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (char c in text)
            {
                switch (c)
                {
                    // A single quote is doubled so that it stays inside the '...' literal of the
                    // filter instead of ending it.
                    case '\'':
                        builder.Append("''");
                        break;
                    case '*':
                    case '[':
                    case ']':
                        // In a DataTable LIKE, "*" is a wildcard like "%". Wrapping it in brackets
                        // makes it literal, and "[" and "]" are bracketed in the same way: "a*b"
                        // becomes "a[*]b".
                        builder.Append("[" + c + "]");
                        break;
                    default:
                        builder.Append(c.ToString());
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// The search text with the match type put in as wildcards: each plain word (not "=", a
        /// bracket, AND/OR, a quoted phrase or a word already holding "%") gets "%" after it for a
        /// forward match and on both sides for a partial match; an exact match leaves the words.
        /// An empty text searches everything.
        /// </summary>
        private string CreateSearchKey(string searchText, DataLinkRebro.SearchTypes type)
        {
            // An empty search becomes "%", which ConvertSQLWhere turns into Value LIKE '%'. That
            // matches every entity with at least one non-empty property text.
            if (string.IsNullOrEmpty(searchText))
            {
                return "%";
            }
            // Operators get no wildcards. They are compared after ToUpperInvariant, so "and" or
            // "Or" are recognised too.
            string[] operators = { "=", "＝", "(", "（", ")", "）", "AND", "OR", "ＡＮＤ", "ＯＲ" };
            var tokens = new List<string>();
            bool inQuote = false;
            foreach (string token in searchText.Replace("\u3000", " ").Split(' '))
            {
                // quoted is worked out before inQuote is toggled. A token that closes a phrase,
                // like big" in "red big", is still counted as inside it and left bare.
                bool quoted = inQuote || token.StartsWith("\"") || token.StartsWith("“") || token.StartsWith("”");
                // The number of quote characters in the token. An odd count opens or closes a
                // phrase for the tokens that follow, while a token like "red" with two quotes
                // leaves the state unchanged.
                int quotes = token.Length - token.Replace("\"", "").Replace("“", "").Replace("”", "").Length;
                if (quotes % 2 == 1)
                {
                    inQuote = !inQuote;
                }
                // Kept as is: empty tokens (so the spacing survives), quoted words, words the user
                // already gave a "%", every word under ExactMatch, and operators.
                if (token.Length == 0 || quoted || token.Contains("%") || type == DataLinkRebro.SearchTypes.ExactMatch
                    || System.Array.IndexOf(operators, token.ToUpperInvariant()) >= 0)
                {
                    tokens.Add(token);
                }
                else if (type == DataLinkRebro.SearchTypes.ForwardMatch)
                {
                    // Forward match: "lamp" becomes "lamp%". A token like a=b is not an operator,
                    // so under partial match it becomes %a=b%. ConvertSQLWhere later splits that
                    // into %a, =, b%.
                    tokens.Add(token + "%");
                }
                else
                {
                    tokens.Add("%" + token + "%");
                }
            }
            return string.Join(" ", tokens);
        }

        /// <summary>
        /// 要素を検索する
        /// <para>
        /// Each entity's properties are put in a search table (Item: the property name in lower
        /// case, Value: its text); each condition of the lists (see ConvertSQLWhere) is a filter on
        /// that table and the entities it finds are combined as the lists say (GetUnionIDs). The
        /// entities found become search list rows. Every property of an entity is searched (the
        /// property groups of searchSettings and the reference's custom property settings do not
        /// narrow it); a property that the property infos do not name is named after its ID. The
        /// search ends early when it is stopped; progressIndex of progressCount is the database
        /// being searched (0 the drawing, then the references).
        /// </para>
        /// </summary>
        public PartsSearchPanel.SearchItem[] SearchEntities(int progressIndex, int progressCount, DbEntities entities,
            List<string> whereKeys, List<string> whereTypes, ValleLia.Tools.CustomPropertySettings customPropertySettings,
            PartsSearchSettings searchSettings)
        {
            // Holds one row per non-empty property of each entity. EntityID is typed uint so that
            // the cast when reading rows back holds.
            System.Data.DataTable searchTable = new System.Data.DataTable();
            searchTable.Columns.Add(new System.Data.DataColumn("EntityID", typeof(uint)));
            searchTable.Columns.Add(new System.Data.DataColumn("Item"));
            searchTable.Columns.Add(new System.Data.DataColumn("Value"));
            // This is overwritten for every entity, so every item built below gets the ExternalID
            // of the last entity read. It stays 0 when there are no entities.
            uint externalID = 0;
            foreach (DbEntity entity in entities)
            {
                // Stopping leaves the table partly filled. The conditions still run on the rows
                // added so far.
                if (SearchStop)
                {
                    break;
                }
                externalID = entity.ExternalID;
                foreach (string propertyID in entity.GetPropertyIDs())
                {
                    string text = entity.GetPropertyText(propertyID);
                    // Empty texts get no row, so they never match, not even with "%".
                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }
                    PropertyInfo propertyInfo = Application.PropertyInfos[propertyID];
                    // A property without an info entry is named after the part of its ID after the
                    // last '.'. For example, "Common.Appellation" becomes "appellation". The name
                    // is lower-cased to match the lower-cased search words.
                    string name = propertyInfo != null ? propertyInfo.Name : propertyID.Substring(propertyID.LastIndexOf('.') + 1);
                    searchTable.Rows.Add(new object[] { entity.ID, name.ToLower(), text });
                }
            }

            // One ID list per entry, at the same index as whereTypes. Structure entries get an
            // empty list, so the indexes stay aligned for GetUnionIDs.
            var idLists = new List<UInt32Collection>();
            foreach (string key in whereKeys)
            {
                UInt32Collection ids = new UInt32Collection();
                if (!string.IsNullOrEmpty(key))
                {
                    try
                    {
                        // Select evaluates the filter text as a DataTable expression. An entity
                        // matching through several of its rows is added only once.
                        foreach (System.Data.DataRow row in searchTable.Select(key))
                        {
                            uint id = (uint)row["EntityID"];
                            if (!ids.Contains(id))
                            {
                                ids.Add(id);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A condition the table cannot read finds nothing.
                        Application.Message.Debug(ex.Message);
                    }
                }
                idLists.Add(ids);
            }

            var items = new List<PartsSearchPanel.SearchItem>();
            foreach (uint id in GetUnionIDs(whereTypes, idLists))
            {
                // CreateSearchItem can return null, and such entities are left out of the result.
                PartsSearchPanel.SearchItem item = CreateSearchItem(externalID, id);
                if (item != null)
                {
                    items.Add(item);
                }
            }
            // Keeps this object reachable by the garbage collector until this point.
            System.GC.KeepAlive(this);
            return items.ToArray();
        }

        public PartsSearchPanel.SearchItem[] SearchEntities(int progressIndex, int progressCount, DbEntities entities,
            List<string> whereKeys, List<string> whereTypes, PartsSearchSettings searchSettings)
        {
            // Searches without custom property settings, passing null for them.
            return SearchEntities(progressIndex, progressCount, entities, whereKeys, whereTypes, null, searchSettings);
        }

        /// <summary>
        /// 要素ごとのデータリンクキーを取得する
        /// <para>
        /// The entities found (external ID to entity IDs) are grouped by the values of the key
        /// properties: for each key property the value is that of the first of its IDs (same
        /// category and name) the entity holds, and a key that reads as a number is flagged so the
        /// groups sort by number. Entities whose first key is empty get no group, as boards do.
        /// </para>
        /// </summary>
        public DataLinkKeyCategorize GetDataLinkEntityPerKey(UInt32CollectionDictionary searchResult, DataLinkSetting setting, uint boardClassificationID)
        {
            var result = new DataLinkKeyCategorize();
            foreach (uint externalID in searchResult.Keys)
            {
                foreach (uint entityID in searchResult[externalID])
                {
                    // IDs whose entity can no longer be found are skipped.
                    DbEntity entity = FindEntity(externalID, entityID);
                    if (entity == null)
                    {
                        continue;
                    }
                    var keys = new List<string>();
                    var numberFlags = new List<bool>();
                    foreach (string keyPropertyID in setting.RebroSearch.KeyPropertyIDs)
                    {
                        string value = "";
                        var info = Application.PropertyInfos[keyPropertyID];
                        // Key property IDs that share the info's category and name count as the
                        // same key. Without an info entry, only the ID itself is tried.
                        IEnumerable<string> propertyIDs = info != null
                            ? (IEnumerable<string>)Application.PropertyInfos.GetIDs(info.Category, info.Name)
                            : new string[] { keyPropertyID };
                        foreach (string propertyID in propertyIDs)
                        {
                            // The first ID whose PropertyState is not None supplies the value,
                            // even if that value is empty. A null text counts as "".
                            if (entity.GetPropertyState(propertyID) != DbEntity.PropertyState.None)
                            {
                                value = entity.GetPropertyText(propertyID) ?? "";
                                break;
                            }
                        }
                        keys.Add(value);
                        double number;
                        // Uses the current culture's double parsing: "12" and "1.5" are flagged as
                        // numbers, "A-1" is not.
                        numberFlags.Add(double.TryParse(value, out number));
                    }
                    // An entity whose first key value is empty gets no group at all.
                    if (keys.Count > 0 && !string.IsNullOrEmpty(keys[0]))
                    {
                        result.Add(keys, externalID, entityID, numberFlags);
                    }
                }
            }
            // Sorts the key word list of the result after all entities have been added.
            result.DataLinkKeyWord.Sort();
            return result;
        }

        /// <summary>
        /// 盤ごとのデータリンクキーを取得する
        /// </summary>
        public DataLinkKeyCategorize GetDataLinkElBoardsPerKey(DataLinkSetting setting, UInt32Collection elBoardIDs, uint boardClassificationID)
        {
            var result = new DataLinkKeyCategorize();
            // With no boards given, the result is empty.
            if (elBoardIDs.Count == 0)
            {
                return result;
            }

            var boardInfoEntity = GetElectricBoardManagementInfoEntity();
            var boardNames = new Dictionary<uint, List<string>>();
            var boardFlags = new Dictionary<uint, List<bool>>();

            for (int index = 0; index < setting.RebroSearch.KeyPropertyIDs.Count; index++)
            {
                // A key property with no info entry is skipped, so board key lists can be shorter
                // than the key property list.
                var info = Application.PropertyInfos[setting.RebroSearch.KeyPropertyIDs[index]];
                if (info == null)
                {
                    continue;
                }

                bool found = false;
                foreach (string propertyID in Application.PropertyInfos.GetIDs(info.Category, info.Name))
                {
                    // Zone properties never take board names.
                    if (propertyID.StartsWith("Zone.ZoneProperty_"))
                    {
                        continue;
                    }
                    // Only the name or appellation IDs can yield a board value: each board of the
                    // classification that is in elBoardIDs adds its name and a false number flag.
                    // Board names therefore never sort as numbers.
                    if (propertyID == "Parts.名称" || propertyID == "Common.Appellation")
                    {
                        foreach (var boardItem in ElectricBoardManagementInfo.get_BoardItems(boardClassificationID))
                        {
                            if (!elBoardIDs.Contains(boardItem.ID))
                            {
                                continue;
                            }
                            if (!boardNames.ContainsKey(boardItem.ID))
                            {
                                boardNames[boardItem.ID] = new List<string>();
                            }
                            boardNames[boardItem.ID].Add(boardItem.Name);
                            if (!boardFlags.ContainsKey(boardItem.ID))
                            {
                                boardFlags[boardItem.ID] = new List<bool>();
                            }
                            boardFlags[boardItem.ID].Add(false);
                            found = true;
                        }
                        // Once one ID has produced names, the other IDs of the same key are not
                        // tried.
                        if (found)
                        {
                            break;
                        }
                    }
                }

                // If any key property with an info entry yields no board names, the whole result
                // is empty. For example, keys [Appellation, Width] give no board groups, because
                // Width is not a name key.
                if (!found)
                {
                    result.DataLinkKeyWord.Sort();
                    return result;
                }
            }

            foreach (uint boardID in boardNames.Keys)
            {
                List<string> names = boardNames[boardID];
                // Boards whose first key (their name) is empty are not added.
                if (!string.IsNullOrEmpty(names[0]))
                {
                    // Boards are added under external ID 0 with the board management info entity's
                    // ID, and the board ID distinguishes them.
                    result.Add(names, 0u, boardInfoEntity.ID, boardID, boardFlags[boardID]);
                }
            }

            result.DataLinkKeyWord.Sort();
            return result;
        }

        /// <summary>
        /// データリンクキーを並べ替える
        /// </summary>
        public void SortDataLinkKeyCategorize(DataLinkKeyCategorize keyCategorize, DataLinkSetting setting, uint boardClassificationID)
        {
            // Board order takes precedence when the Excel board link asks for it. If that sort
            // fails or no classification is found, the value sort below runs instead.
            if (setting.ExcelSetting.ElBoardLink != null
                && setting.ExcelSetting.ElBoardLink.OrderByElBoard
                && SortDataLinkKeyCategorizeByElBoard(keyCategorize, boardClassificationID))
            {
                return;
            }

            var sortInfo = new DataLinkKeyCategorySortInfo();
            sortInfo.ValueOrder = setting.ValueOrder;
            sortInfo.OutputPropertyValueList = new Dictionary<List<string>, List<string>>();
            sortInfo.OrderListDict = new Dictionary<string, List<string>>();

            var circuitTypeSetting = new ElectricCircuitTypeSetting(Application.ValueLists["ExtendedDecoration"]);
            // Circuit type settings are read from the document settings under this prefix and
            // passed on when order lists are built.
            circuitTypeSetting.Load(database.DocumentSettings, "ElectricCircuitTypeSetting.");

            var customValues = new Dictionary<string, List<string>>();
            foreach (var category in keyCategorize.DataLinkKeyWord)
            {
                List<string> keyCategories = category.KeyCategories;
                var keyEntities = keyCategorize[keyCategories];
                UInt32Collection externalIDs = null;
                string linkedText = null;
                // Finds the entities behind one key group. externalIDs and linkedText are filled
                // by reference.
                var entities = Chart.GetEntitiesByDataLinkKeyEntities(database, setting.ExcelSetting, keyEntities, ref externalIDs, ref linkedText);

                var values = new List<string>();
                // For drawing markers the key values are joined by newlines into a single sort
                // value. The order list for each key property is built only once.
                if (setting.Type == DataLinkSetting.TypeFlag.DrawingMarker)
                {
                    var keyValues = new List<string>();
                    foreach (string propertyID in setting.RebroSearch.KeyPropertyIDs)
                    {
                        string[] propertyValues = null;
                        TryGetPropertyValueForExcel(entities, externalIDs, propertyID, null, ref propertyValues);
                        keyValues.Add(propertyValues[0]);
                        if (!sortInfo.OrderListDict.ContainsKey(propertyID))
                        {
                            var orderList = new List<string>();
                            GetDataLinkSortInfo(false, 0u, propertyID, orderList, circuitTypeSetting);
                            sortInfo.OrderListDict[propertyID] = orderList;
                        }
                    }
                    values.Add(string.Join("\n", keyValues));
                }
                else
                {
                    foreach (string propertyID in setting.ValueOrder.PriorityList)
                    {
                        string[] propertyValues = null;
                        TryGetPropertyValueForExcel(entities, externalIDs, propertyID, null, ref propertyValues);
                        values.Add(propertyValues[0]);
                        // Called with uint.MaxValue and no lists, this only reports whether the
                        // property has sort info, the same probe IsExistDataLinkSortInfo makes.
                        // Only such properties get order lists.
                        if (GetDataLinkSortInfo(false, uint.MaxValue, propertyID, null, null))
                        {
                            if (!sortInfo.OrderListDict.ContainsKey(propertyID))
                            {
                                var orderList = new List<string>();
                                GetDataLinkSortInfo(false, 0u, propertyID, orderList, circuitTypeSetting);
                                sortInfo.OrderListDict[propertyID] = orderList;
                            }
                            // Distinct values of custom properties are collected so they can be
                            // added to the order lists afterwards.
                            if (propertyID.StartsWith("Custom."))
                            {
                                if (!customValues.ContainsKey(propertyID))
                                {
                                    customValues[propertyID] = new List<string>();
                                }
                                if (!customValues[propertyID].Contains(propertyValues[0]))
                                {
                                    customValues[propertyID].Add(propertyValues[0]);
                                }
                            }
                        }
                    }
                }
                // List<string> does not override Equals, so this dictionary is keyed by the
                // identity of the key list object from DataLinkKeyWord.
                sortInfo.OutputPropertyValueList.Add(keyCategories, values);
            }

            // カスタムプロパティの値を並び順に追加する
            foreach (string propertyID in customValues.Keys)
            {
                List<string> valueList = customValues[propertyID];
                // Values are sorted with StringNameComparer. Values missing from an existing order
                // list are appended after its entries; otherwise the sorted values become the
                // order list.
                valueList.Sort(new StringNameComparer());
                if (sortInfo.OrderListDict.ContainsKey(propertyID))
                {
                    foreach (string value in valueList)
                    {
                        if (!sortInfo.OrderListDict[propertyID].Contains(value))
                        {
                            sortInfo.OrderListDict[propertyID].Add(value);
                        }
                    }
                }
                else
                {
                    sortInfo.OrderListDict[propertyID] = valueList;
                }
            }

            keyCategorize.Sort(sortInfo);
            // Only when the DataLinkKeysToCSV debug switch is on, the ordered keys are written to
            // the temporary directory.
            if (Application.get_Debug("DataLinkKeysToCSV"))
            {
                keyCategorize.SaveKeyWordsToCSV(Application.Directories.Temporary, "DataLinkKeysOrdered");
            }
        }

        /// <summary>
        /// 盤の並び順でデータリンクキーを並べ替える
        /// </summary>
        public bool SortDataLinkKeyCategorizeByElBoard(DataLinkKeyCategorize keyCategorize, uint boardClassificationID)
        {
            ElectricBoardClassificationItem classificationItem = null;
            database.ElectricBoardManagementInfo.TryGetBoardClassificationItem(boardClassificationID, ref classificationItem);
            if (classificationItem != null)
            {
                var sortInfo = new DataLinkKeyCategoryElSortInfo();
                // Copies the classification's board order so that sorting does not work on the
                // classification's own list.
                sortInfo.BoardOrder = new List<uint>(classificationItem.BoardOrder);
                sortInfo.SortFailed = false;
                keyCategorize.Sort(sortInfo);
                // True only when a classification was found and the sort reported no failure.
                // After a failure, the caller re-sorts the same object by values.
                if (!sortInfo.SortFailed)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsExistDataLinkSortInfo(string propertyID)
        {
            return GetDataLinkSortInfo(false, uint.MaxValue, propertyID, null, null);
        }

        /// <summary>
        /// 盤エンティティが指定の盤分類に属するか判定する
        /// </summary>
        public bool IsMatchBoardClassificationBoapelreBex(uint externalID, uint entityID, uint boardClassificationID)
        {
            ElectricBoardManagementInfoBoardItem boardItem = null;
            var key = new EntityKey(externalID, entityID);
            // An entity linked to a board belongs to the classification only if its board's
            // classification matches.
            if (database.ElectricBoardManagementInfo.TryGetBoardItemFromLinkedBoapelreBex(key, ref boardItem))
            {
                return boardItem.BoardClassificationID == boardClassificationID;
            }

            ElectricBoardClassificationItem classificationItem = null;
            if (database.ElectricBoardManagementInfo.TryGetBoardClassificationItem(boardClassificationID, ref classificationItem))
            {
                // An entity with no linked board matches only the root classification.
                return database.ElectricBoardManagementInfo.RootBoardClassificationItem.Equals(classificationItem);
            }
            return false;
        }

        public string GetDataLinkPropertyIDCommonKey(string propetyID)
        {
            return Chart.GetDataLinkPropertyIDCommonKey(propetyID);
        }

        public System.Windows.Forms.Control GetDataLinkPropetyPanel()
        {
            return document.ReadOnlyPropertyPanel;
        }

        /// <summary>
        /// データリンクキーを再取得する
        /// </summary>
        public DataLinkKeyCategorize GetReNewDataLinkKeyCategorize(DataLinkSetting setting, uint boardClassificationID)
        {
            // Drawing markers are searched through the marker panel; every other type searches the
            // entities of the drawing and its references.
            if (setting.Type == DataLinkSetting.TypeFlag.DrawingMarker)
            {
                return GetReNewDrawingMarkerDataLinkKeyCategorize(setting);
            }
            return GetReNewStandardDataLinkKeyCategorize(setting, boardClassificationID);
        }

        public DataLinkKeyCategorize GetReNewStandardDataLinkKeyCategorize(DataLinkSetting setting, uint boardClassificationID)
        {
            var searchItems = new List<PartsSearchPanel.SearchItem>();
            // The drawing plus each external reference: progress indexes run from 0 for the
            // drawing to this count minus 1.
            int databaseCount = database.ExternalReferenceSetting.Count + 1;
            DbEntities targetEntities = GetSearchTargetEntities(false, setting.RebroSearch.Target);
            Application.PropertyInfos.GetInfo(setting.RebroSearch.KeyPropertyID);
            DataLinkSearchWords searchWords = DataLinkGetSearchWordSQL(setting.RebroSearch.SearchKeyWord, setting.RebroSearch.MatchType);
            int databaseIndex = 1;
            // The drawing is searched first, as database 0, with no custom property settings.
            searchItems.AddRange(SearchEntities(0, databaseCount, targetEntities, searchWords.WhereKeys, searchWords.WhereTypes, null, setting.RebroSearch.SearchProperty));

            if (setting.RebroSearch.Target.IsExternal)
            {
                foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
                {
                    // Once stopped, no further references are searched. The items found so far are
                    // still grouped below.
                    if (SearchStop)
                    {
                        break;
                    }
                    DbEntities externalEntities = GetSearchTargetEntities(item.Database.FindEntities(typeof(ValleLia.Entities.Entity)), false, setting.RebroSearch.Target);
                    searchItems.AddRange(SearchEntities(databaseIndex++, databaseCount, externalEntities, searchWords.WhereKeys, searchWords.WhereTypes, item.Database.CustomPropertySettings, setting.RebroSearch.SearchProperty));
                }
            }

            var elBoardIDs = new UInt32Collection();
            // Boards are added only when the Excel settings link to boards, the target includes
            // switchboards, and the key is the appellation or parts name.
            if (setting.ExcelSetting != null && setting.ExcelSetting.ElBoardLink != null && setting.RebroSearch.Target.IsSwitchboardTarget(Application.EntityInfos))
            {
                if (setting.RebroSearch.SearchProperty.KeyAppellation || setting.RebroSearch.SearchProperty.KeyPartsName)
                {
                    foreach (uint boardID in database.ElectricBoardManagementInfo.BoardIDs)
                    {
                        // Board IDs are collected without duplicates.
                        if (!elBoardIDs.Contains(boardID))
                        {
                            elBoardIDs.Add(boardID);
                        }
                    }
                }
            }

            UInt32CollectionDictionary searchResult = GetDataLinkSearchResult(searchItems);
            RemoveBoapelreBexID(searchResult, elBoardIDs);
            DataLinkKeyCategorize keyCategorize = GetDataLinkEntityPerKey(searchResult, setting, boardClassificationID);
            // Entity groups and board groups are merged into one result.
            keyCategorize.Union(GetDataLinkElBoardsPerKey(setting, elBoardIDs, boardClassificationID));
            return keyCategorize;
        }

        public DataLinkKeyCategorize GetReNewDrawingMarkerDataLinkKeyCategorize(DataLinkSetting setting)
        {
            var items = database.MarkerPanel.GetFullItemCollection();
            string[] filterTexts = setting.RebroSearch.MarkerTarget.GetFilterTexts();
            // The IDs of markers whose panel items pass the filter texts are kept as entity keys
            // under external ID 0, the drawing.
            EntityKeySet markerKeys = items.GetEntityIDs(filterTexts);
            var markers = new DbEntities();
            if (markerKeys.Count > 0)
            {
                foreach (ValleLia.Entities.Drawing.Marker marker in database.get_Entities(typeof(ValleLia.Entities.Drawing.Marker)))
                {
                    if (markerKeys.Contains(0u, marker.ID))
                    {
                        markers.Add(marker);
                        // Each match is removed, so the scan stops as soon as every wanted marker
                        // has been found.
                        markerKeys.Remove(0u, marker.ID);
                        if (markerKeys.Count == 0)
                        {
                            break;
                        }
                    }
                }
            }

            DataLinkSearchWords searchWords = DataLinkGetSearchWordSQL(setting.RebroSearch.SearchKeyWord, setting.RebroSearch.MatchType);
            UInt32Collection foundIDs = SearchMarkerEntities(markers, searchWords, setting.RebroSearch.MarkerSearchingSettings);

            var searchItems = new List<PartsSearchPanel.SearchItem>();
            foreach (uint id in foundIDs)
            {
                // Each found marker becomes an item carrying only its ID.
                var searchItem = new PartsSearchPanel.SearchItem();
                searchItem.ID = id;
                searchItems.Add(searchItem);
            }

            // The grouping is run with board classification 0.
            return GetDataLinkEntityPerKey(GetDataLinkSearchResult(searchItems), setting, 0u);
        }

        /// <summary>
        /// 検索文字列からSQL用の検索語を作成する
        /// </summary>
        public DataLinkSearchWords DataLinkGetSearchWordSQL(string searchText, DataLinkRebro.SearchTypes type)
        {
            // An empty search is treated as a partial match; CreateSearchKey then returns "%" for
            // it.
            if (string.IsNullOrEmpty(searchText))
            {
                type = DataLinkRebro.SearchTypes.PartialMatch;
            }
            string searchKey = CreateSearchKey(searchText, type);
            var searchWords = new DataLinkSearchWords();
            ConvertSQLWhere(searchKey, searchWords.WhereKeys, searchWords.WhereTypes);
            return searchWords;
        }

        /// <summary>
        /// 検索結果を外部参照IDごとのエンティティIDにまとめる
        /// </summary>
        public UInt32CollectionDictionary GetDataLinkSearchResult(List<PartsSearchPanel.SearchItem> searchItems)
        {
            var result = new UInt32CollectionDictionary();
            // Groups the item IDs by ExternalID, skipping duplicates and keeping them in
            // first-seen order.
            for (int index = 0; index < searchItems.Count; index++)
            {
                if (result.ContainsKey(searchItems[index].ExternalID))
                {
                    UInt32Collection ids = result[searchItems[index].ExternalID];
                    if (!ids.Contains(searchItems[index].ID))
                    {
                        ids.Add(searchItems[index].ID);
                    }
                }
                else
                {
                    var ids = new UInt32Collection();
                    ids.Add(searchItems[index].ID);
                    result[searchItems[index].ExternalID] = ids;
                }
            }
            return result;
        }
    }
}
