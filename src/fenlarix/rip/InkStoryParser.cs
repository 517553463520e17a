/*
 * Turns the tags of an Ink story line into dialogue data. The public entry reads the story's
 * current tags, parses them into an InkTags value, resolves the speaking GameObject through a
 * character-to-camera map, and builds the node's utterance and subtitle. By default, parsing
 * treats the first tag as the character and the second as the event name. Key:value tags such as
 * c, e, f, d, g, v, cam and t then override fields, and break or brk works as a bare flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Ink.Runtime;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Parsed tag values for one dialogue line; ParseTags fills every field, even when no tag sets
    /// it.
    /// </summary>
    public struct InkTags
    {
        public string character;
        public string eventName;
        public string feeling;
        public string camera_mapping;
        public string trigger;
        public float delay;
        public int animGesture;
        public int animVariant;
        public bool breakAfterLine;

        /// <summary>
        /// Lists all nine fields in declaration order inside braces, separated by commas. Null
        /// strings append nothing, and delay is written in the current culture, unlike the
        /// invariant culture used to parse it.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(256);
            sb.Append("{ ");
            sb.Append(character);
            sb.Append(", ");
            sb.Append(eventName);
            sb.Append(", ");
            sb.Append(feeling);
            sb.Append(", ");
            sb.Append(camera_mapping);
            sb.Append(", ");
            sb.Append(trigger);
            sb.Append(", ");
            sb.Append(delay.ToString());
            sb.Append(", ");
            sb.Append(animGesture.ToString());
            sb.Append(", ");
            sb.Append(animVariant.ToString());
            sb.Append(", ");
            sb.Append(breakAfterLine.ToString());
            sb.Append(" }");

            return sb.ToString();
        }
    }

    public static class InkStoryParser
    {
        /// <summary>
        /// Fills node.utterance and node.subtitle from the current line's tags. A line without tags
        /// leaves node unchanged and returns false.
        /// </summary>
        public static bool ParseTags(Story story, string line, Dictionary<string, SpeakerCameraMapping> characterCameraMap, GameObject context, ref ConversationNode node)
        {
            List<string> tags = story.currentTags;
            // Ink's currentTags belong to the line most recently continued, so this must run right
            // after that line is read.
            if (tags.Count > 0)
            {
                Debug.Log("tags: " + string.Join(", ", tags.ToArray()));
                ParseTags(line, tags, out var tagValues);

                GameObject entity = null;
                // A character missing from the map, or a null map, leaves entity null. A found
                // mapping prefers the entity's live instance, then the speaker object, then the
                // caller's context.
                if (characterCameraMap != null && characterCameraMap.TryGetValue(tagValues.character, out var mapping))
                {
					if (mapping.entity && mapping.entity.Instance)
					{
						entity = mapping.entity.Instance.gameObject;
					}
					else if (mapping.speaker)
                    {
						entity = mapping.speaker;
					}
					else
                    {
						entity = context;
					}
				}

				node.utterance = new Utterance(tagValues.eventName, tagValues.character, tagValues.delay, entity, node, tagValues.animGesture, tagValues.animVariant, tagValues.breakAfterLine, tagValues.camera_mapping, tagValues.trigger);
                // The feeling name, which always carries the f_ prefix, is stored as an Animator
                // hash; for example, tag f:happy becomes the hash of f_happy.
                node.utterance.feeling = Animator.StringToHash(tagValues.feeling);
                node.subtitle = new Subtitle(tagValues.eventName, tagValues.character, line);
            }

            // Tag presence alone decides the result, whether or not an entity was found.
            return tags.Count > 0;
        }

        /// <summary>
        /// Requires at least one tag, since tags[0] is read unconditionally. Example: tags Anna,
        /// greet_01, f:happy, d:1.5 give character Anna, event greet_01, feeling f_happy, delay 1.5
        /// and camera mapping Anna. The first two tags match no key, so the loop skips them.
        /// </summary>
        public static void ParseTags(string line, List<string> tags, out InkTags tagValues)
        {
            tagValues.character = tags[0];
            tagValues.eventName = (tags.Count > 1) ? tags[1] : string.Empty;
            tagValues.feeling = "f_neutral";
            // The camera mapping copies the default character before the loop, so a later char tag
            // does not change it; only a camera tag does. With the single tag c:Bob, character
            // becomes Bob while camera_mapping stays c:Bob.
            tagValues.camera_mapping = tagValues.character;
            tagValues.trigger = string.Empty;
            tagValues.delay = 0f;
            tagValues.animGesture = 0;
            tagValues.animVariant = 0;
            tagValues.breakAfterLine = false;
            // Tags apply in order, so when a key repeats the last one wins; unknown keys are
            // ignored.
            foreach (string s in tags)
            {
                // Only the part after the first colon is used, so d:1:2 yields the value 1.
                string[] keyValue = s.Split(':');
                if (keyValue.Length > 0)
                {
                    switch (keyValue[0])
                    {
                        // A bare flag; any value after the colon is ignored.
                        case "break":
                        case "brk":
                            tagValues.breakAfterLine = true;
                            break;

                        case "char":
                        case "c":
                            if (keyValue.Length > 1)
                            {
                                tagValues.character = keyValue[1];
                            }
                            else
                            {
                                // An ill-formed tag is logged as an error and leaves its field
                                // unchanged.
                                Debug.LogError("\"char\" tag ill-formed in conversation! " + line);
                            }

                            break;

                        case "delay":
                        case "d":
                            if (keyValue.Length > 1)
                            {
                                try
                                {
                                    // The invariant culture makes 1.5 parse the same on every
                                    // device locale. A bad number is logged, and delay keeps its
                                    // earlier value.
                                    tagValues.delay = float.Parse(keyValue[1], CultureInfo.InvariantCulture);
                                }
                                catch (Exception e)
                                {
                                    Debug.Log(line + "\n" + e);
                                }
                            }
                            else
                            {
                                Debug.LogError("\"delay\" tag ill-formed in conversation! " + line);
                            }

                            break;

                        case "event":
                        case "e":
                            if (keyValue.Length > 1)
                            {
                                tagValues.eventName = keyValue[1];
                            }
                            else
                            {
                                Debug.LogError("\"event\" tag ill-formed in conversation! " + line);
                            }

                            break;

                        case "feeling":
                        case "f":
                            if (keyValue.Length > 1)
                            {
                                tagValues.feeling = "f_" + keyValue[1];
                            }
                            else
                            {
                                Debug.LogError("\"feeling\" tag ill-formed in conversation! " + line);
                            }

                            break;

                        case "gesture":
                        case "g":
                            if (keyValue.Length > 1)
                            {
                                try
                                {
                                    // A non-integer or out-of-range gesture is logged, and the
                                    // earlier value, 0 by default, is kept.
                                    tagValues.animGesture = int.Parse(keyValue[1], CultureInfo.InvariantCulture);
                                }
                                catch (Exception e)
                                {
                                    Debug.Log(line + "\n" + e);
                                }
                            }
                            else
                            {
                                Debug.LogError("\"gesture\" tag ill-formed in conversation! " + line);
                            }

                            break;

                        case "variant":
                        case "v":
                            if (keyValue.Length > 1)
                            {
                                try
                                {
                                    tagValues.animVariant = int.Parse(keyValue[1], CultureInfo.InvariantCulture);
                                }
                                catch (Exception e)
                                {
                                    Debug.Log(line + "\n" + e);
                                }
                            }
                            else
                            {
                                Debug.LogError("\"variant\" tag ill-formed in conversation! " + line);
                            }

                            break;
                        case "camera":
                        case "cam":
                            if (keyValue.Length > 1)
                            {
                                tagValues.camera_mapping = keyValue[1];
                            }
                            else
                            {
                                Debug.LogError("\"camera\" tag ill-formed in conversation! " + line);
                            }

                            break;
                        case "trigger":
                        case "t":
                            if (keyValue.Length > 1)
                            {
                                tagValues.trigger = keyValue[1];
                            }
                            else
                            {
                                Debug.LogError("\"trigger\" tag ill-formed in conversation! " + line);
                            }

                            break;
                    }
                }
            }
        }
    }
}
