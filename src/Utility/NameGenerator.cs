using UnityEngine;
using Defective.JSON;
using System.Linq;
using System.Collections.Generic;
using System;
using System.IO;

namespace JALNERO.Utility {
    /// <summary>
    /// For one Mode, this learns which letters follow which from sample names, then builds new
    /// names from those follower lists. HubCode loads nothing and uses its own format.
    /// </summary>
    public class NameGenerator {
        /// <summary>
        /// The type of name we need to create
        /// </summary>
        public enum Mode
        {
            None,
            Hub,
            Ship,
            Crew,
            HubCode
        }

        /// <summary>
        /// Our current mode
        /// </summary>

        Mode mode;
        List<string> suffixes = new List<string>();
        List<string> sources = new List<string>();
        Dictionary<char, List<char>> letterGroups = new Dictionary<char, List<char>>();
        int longestName = 0;
        int shortestName = 100;
        float suffixChance = 0.25f;
        /// <summary>
        /// Max letters the same on each names 
        /// </summary>
        private int maxLetterRepetition = 2;

        string hubCodeSet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public NameGenerator(Mode ng) {
            this.mode = ng;

            init();
        }

        private void init() {
            if (mode != Mode.HubCode) {
                // The file and key come from the mode name. For example, Mode.Ship reads
                // StreamingAssets/Data/shipnames.json and looks for the key "ShipNames"
                // (case-sensitive).
                JSONObject jtd = new JSONObject(new StreamReader(Application.dataPath + "/StreamingAssets/Data/" + mode.ToString().ToLower() + "names.json" ).ReadToEnd());
                if (jtd.type == JSONObject.Type.OBJECT) {
                    for(int i = 0; i < jtd.list.Count; i++) {
                        if (jtd.keys[i] == mode.ToString() + "Names") {
                            foreach( JSONObject j in jtd.list[i].list ) {
                                Dictionary<string, List<string>> names = parse(j);
                                // Each array element overwrites the lists, so only the last
                                // element's suffixes and sources are kept.
                                suffixes = names["suffixes"];
                                sources = names["sources"];
                            }
                        }
                    }
                }
                createList();
            }
        }

        private void createList() {
            /*
             * Name sources will have all possible letter orders
             * 
             * name candidates will have all possible first letters, as well as
             * the liklihood of a following letter based on the number of occurances
             * in the name sources.
             * 
             * If there exists no following letter for a given letter (could be the
             * last letter of all the source names), the next letter will be a 
             * random one from all the names.
             */

            var letterGroupCount = new Dictionary<char, Dictionary<char, int>>();


            // This value is never read. At k == 0 no pair is counted, so letter pairs never span
            // two source names.
            char currentChar = 'A';
            for (int i = 0; i < sources.Count; i++) {
                for (int k = 0; k < sources[i].Length; k++) {
                    if (k != 0) {
                        if (!letterGroupCount.ContainsKey(currentChar)) {
                            letterGroupCount.Add(currentChar, new Dictionary<char, int>());
                        }

                        if (!letterGroupCount[currentChar].ContainsKey(sources[i][k])) {
                            letterGroupCount[currentChar].Add(sources[i][k], 0);
                        } else {
                            // A pair is stored as 0 on first sight, so each value is the
                            // occurrences minus one. The ranking is the same as with raw counts.
                            // Letters are case-sensitive. For example, "anna" gives a→n, n→n, n→a.
                            letterGroupCount[currentChar][sources[i][k]] += 1;
                        }
                    }
                    currentChar = sources[i][k];
                }
                // With no sources, shortestName stays 100 and longestName stays 0.
                if (sources[i].Length < shortestName) {
                    shortestName = sources[i].Length;
                }
                if (sources[i].Length > longestName) {
                    longestName = sources[i].Length;
                }
            }

            // Loop through and produce Letter Groups sorted by liklihood
            foreach (KeyValuePair<char, Dictionary<char, int>> t in letterGroupCount) {
                // Each follower list is ordered from most to least frequent. A letter seen only at
                // the end of names gets no key.
                KeyValuePair<char, int>[] sortedByValue = t.Value.OrderByDescending(p => p.Value).ToArray();
                letterGroups.Add(t.Key, new List<char>());

                for (int z = 0; z < sortedByValue.Length; z++) {
                    letterGroups[t.Key].Add(sortedByValue[z].Key);
                }
            }
        }


        /// <summary>
        /// Expects "names", "suffixes" and "sources", each an array of strings. init uses only
        /// suffixes and sources.
        /// </summary>
        public static Dictionary<string, List<string>> parse(JSONObject jtd) {
            Dictionary<string, List<string>> appended = new Dictionary<string, List<string>>();

            appended.Add("names", new List<string>());
            foreach (JSONObject jo in jtd["names"].list) {
                appended["names"].Add(jo.stringValue);
            }
            appended.Add("suffixes", new List<string>());
            foreach (JSONObject jo in jtd["suffixes"].list) {
                appended["suffixes"].Add(jo.stringValue);
            }
            appended.Add("sources", new List<string>());
            foreach (JSONObject jo in jtd["sources"].list) {
                appended["sources"].Add(jo.stringValue);
            }

            return appended;
        }

        string generateHubCode() {
            // Two random capital letters, a dash, then 0 to 998 without padding, for example
            // "AB-7".
            return "" + hubCodeSet[UnityEngine.Random.Range(0, hubCodeSet.Length)] + hubCodeSet[UnityEngine.Random.Range(0, hubCodeSet.Length)]
                + "-" + UnityEngine.Random.Range(0,999);
        }

        public string generate() {
            // HubCode is a special case
            if(this.mode == Mode.HubCode) {
                return generateHubCode();
            }

            
            var name = new List<char>();

            // Determine how long the name will be
            int targetLength = UnityEngine.Random.Range(shortestName, longestName);
            // Keep track of the generated letters so we know which letters
            // to pick from the pool for subseqent letters
            var lastGen = new List<char>();
            string newName;

            // Only letters that have at least one recorded follower. These are used for first
            // letters and as the fallback pool.
            char[] availableLetters = letterGroups.Keys.ToArray();

            for (int i = 0; i < targetLength; i++) {
                char newChar;
                // First letter is randomly picked from the pool;
                if (i == 0) {
                    newChar = getRandomLetter(availableLetters);
                }
                else if (letterGroups.ContainsKey(lastGen.Last())) {
                    var letterGroup = letterGroups[lastGen.Last()].ToList();
                    // Don't allow more than two repeating letters; remove them as a possibility
                    if (i >= maxLetterRepetition) {
                        // Count the number of times this letter is repeated, starting at the end
                        var repeatCount = 1;
                        var repeatedLetter = 'a';
                        // With maxLetterRepetition 2, this compares the last two letters. For
                        // example, a name ending "ll" gives repeatCount 2 and repeatedLetter 'l'.
                        for (var k = 0; k < maxLetterRepetition; k++) {
                            if (k > 0) {
                                if (name[name.Count - 1 - k] == name[name.Count - 1 - (k - 1)]) {
                                    repeatCount++;
                                }
                                else {
                                    repeatCount = 1;
                                }
                            }
                            repeatedLetter = name[name.Count - 1 - k];
                        }
                        // Remove it from the group, but only if it's not the only option?
                        if (repeatCount >= maxLetterRepetition) {
                            letterGroup.Remove(repeatedLetter);
                            if(letterGroup.Count == 0) {
                                letterGroup = availableLetters.ToList<char>();
                                letterGroup.Remove(repeatedLetter);
                            }
                        }
                    }
                    // Pick a random letter from the pool
                    newChar = getWeightedRandomLetter(letterGroup.ToArray());
                }
                else {
                    newChar = getRandomLetter(availableLetters);
                }

                lastGen.Add(newChar);
                name.Add(newChar);
            }

            newName = new string(name.ToArray());
            // Chance 0.25. The suffix is capitalised and joined with a space, and it needs a
            // non-empty suffixes list.
            if (UnityEngine.Random.Range(0.0f, 1.0f) < suffixChance) {
                var suffix = suffixes[UnityEngine.Random.Range(0, suffixes.Count)];
                newName += " " + char.ToUpper(suffix[0]) + suffix.Substring(1);
            }

            return char.ToUpper(newName[0]) + newName.Substring(1);
        }

        private char getRandomLetter(char[] availableLetters) {
            return availableLetters[UnityEngine.Random.Range(0, availableLetters.Length)];
        }

        /// <summary>
        /// Index j is picked when the roll is below (j+1)². That gives it probability (2j+1)/n².
        /// For example, n=3 gives 1/9, 3/9 and 5/9, so later entries weigh more.
        /// </summary>
        private char getWeightedRandomLetter(char[] availableLetters) {
            float weight = 1f;
            var totalWeight = UnityEngine.Random.Range(0f, availableLetters.Length * (availableLetters.Length * weight));

            for (int j = 0; j < availableLetters.Length; j++) {
                if (totalWeight < (j + 1) * ((j + 1) * weight)) {
                    return availableLetters[j];
                }
            }

            // Reached only when the float roll lands exactly on n², because the float Random.Range
            // includes its maximum.
            return availableLetters[UnityEngine.Random.Range(0, availableLetters.Length)];
        }
    }
}
