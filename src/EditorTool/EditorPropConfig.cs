/*
 * Drives two fixed rows of prop slot views, in-game props and start props, from level JSON and
 * back. Each change sets a slot's type and calls FreshView so the view follows the data. A missing
 * list falls back to a default set, and a null dictionary clears every slot.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using QuabeRex.Utils;

namespace EditorTool
{
    public class EditorPropConfig : MonoBehaviour
    {
        [SerializeField]
        private EditorPropView[] props;
        [SerializeField]
        private EditorStartPropView[] startProps;

        public void ResetProp(PropsType type)
        {
            for (int i = 0; i < props.Length; i++)
            {
                props[i].type = type;
                props[i].FreshView();
            }
        }

        public void ResetStartProp(StartPropType type)
        {
            for (int i = 0; i < startProps.Length; i++)
            {
                startProps[i].type = type;
                startProps[i].FreshView();
            }
        }

        /// <summary>
        /// The default layouts index slots 0 to 3 directly, so each array needs at least four
        /// views. Any slot past the fourth keeps its previous type.
        /// </summary>
        public void ResetPropDefault()
        {
            props[0].type = PropsType.Spoon;
            props[0].FreshView();
            props[1].type = PropsType.Cross;
            props[1].FreshView();
            props[2].type = PropsType.ColorBomb;
            props[2].FreshView();

            props[3].type = PropsType.None;
            props[3].FreshView();
        }

        public void ResetStartPropDefault()
        {
            startProps[0].type = StartPropType.Stripe;
            startProps[0].FreshView();
            startProps[1].type = StartPropType.Square;
            startProps[1].FreshView();
            startProps[2].type = StartPropType.ColorBomb;
            startProps[2].FreshView();

            startProps[3].type = StartPropType.None;
            startProps[3].FreshView();
        }

        public void ParseJSONData(Dictionary<string, MTJSONObject> data)
        {
            if (data == null)
            {
                ResetProp(PropsType.None);
                ResetStartProp(StartPropType.None);
                return;
            }

            // An empty "props" list clears every slot, while a missing key loads the default set.
            // GetJSONData always writes both keys, so saved data takes the first path.
            if (data.ContainsKey("props"))
            {
                // Clearing first leaves slots beyond the saved list as None. A list longer than
                // the slot array throws IndexOutOfRangeException.
                ResetProp(PropsType.None);
                List<MTJSONObject> plist = data["props"].list;
                for (int i = 0; i < plist.Count; i++)
                {
                    // Enum.Parse is case-sensitive and throws ArgumentException for a name that is
                    // not a PropsType member.
                    props[i].type = (PropsType)System.Enum.Parse(typeof(PropsType), plist[i].s);
                    props[i].FreshView();
                }
            }
            else
            {
                ResetPropDefault();
            }

            if (data.ContainsKey("startProps"))
            {
                ResetStartProp(StartPropType.None);
                List<MTJSONObject> slist = data["startProps"].list;
                for (int i = 0; i < slist.Count; i++)
                {
                    string typeString = slist[i].s;
                    // A saved "Cross" start prop is read as Stripe before parsing.
                    if (typeString == "Cross")
                    {
                        typeString = "Stripe";
                    }
                    startProps[i].type = (StartPropType)System.Enum.Parse(typeof(StartPropType), typeString);
                    startProps[i].FreshView();
                }
            }
            else
            {
                ResetStartPropDefault();
            }
        }

        public MTJSONObject GetJSONData()
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            MTJSONObject plist = MTJSONObject.CreateList();
            MTJSONObject slist = MTJSONObject.CreateList();
            json.Add("props", plist);
            json.Add("startProps", slist);
            // None slots are skipped, so gaps close up: slots [Spoon, None, ColorBomb, None] save
            // as ["Spoon", "ColorBomb"] and reload into slots 0 and 1.
            for (int i = 0; i < props.Length; i++)
            {
                if (props[i].type != PropsType.None)
                {
                    plist.Add(props[i].type.ToString());
                }
            }
            for (int i = 0; i < startProps.Length; i++)
            {
                if (startProps[i].type != StartPropType.None)
                {
                    slist.Add(startProps[i].type.ToString());
                }
            }
            return json;
        }
    }
}
