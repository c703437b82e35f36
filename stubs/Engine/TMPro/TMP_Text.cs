// Stand-in for TextMesh Pro's text (TMP_Text, TextMeshProUGUI): keeps text and colour, reads the rich
// text's <link="id">...</link> tags into textInfo.linkInfo, and finds the link under a screen point.
// With no font, the text is laid out on a fixed grid from the rect's top-left corner: each visible
// character is fontSize/2 wide and each line ('\n') fontSize high.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private float m_fontSize = 36f;
        private string parsedText;
        private TMP_TextInfo parsedInfo;

        public string text
        {
            get => m_text;
            set => m_text = value ?? "";
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        /// <summary>The text as read from its rich text tags.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (parsedInfo == null || !ReferenceEquals(parsedText, m_text))
                {
                    parsedText = m_text;
                    parsedInfo = TMP_TextInfo.Parse(m_text);
                }
                return parsedInfo;
            }
        }

        /// <summary>The visible character under a point of the rect (local space), or -1.</summary>
        internal int CharacterAt(Vector2 local)
        {
            Rect rect = rectTransform.rect;
            float column = (local.x - rect.xMin) / (m_fontSize * 0.5f);
            float line = (rect.yMax - local.y) / m_fontSize;
            if (column < 0f || line < 0f) return -1;
            string[] lines = textInfo.visibleText.Split('\n');
            int lineIndex = (int)line;
            int columnIndex = (int)column;
            if (lineIndex >= lines.Length || columnIndex >= lines[lineIndex].Length) return -1;
            int index = columnIndex;
            for (int i = 0; i < lineIndex; i++) index += lines[i].Length + 1;
            return index;
        }

        /// <summary>The centre of a visible character's cell, in the rect's local space.</summary>
        internal Vector2 CharacterCentre(int index)
        {
            string visible = textInfo.visibleText;
            int line = 0;
            int lineStart = 0;
            for (int i = 0; i < index && i < visible.Length; i++)
            {
                if (visible[i] != '\n') continue;
                line++;
                lineStart = i + 1;
            }
            Rect rect = rectTransform.rect;
            return new Vector2(rect.xMin + (index - lineStart + 0.5f) * m_fontSize * 0.5f, rect.yMax - (line + 0.5f) * m_fontSize);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = Array.Empty<TMP_LinkInfo>();
        internal string visibleText = "";

        /// <summary>Strips the tags from the text and records each link's id and visible characters.</summary>
        internal static TMP_TextInfo Parse(string text)
        {
            var visible = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            string openId = null;
            int openStart = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int close = text[i] == '<' && i + 1 < text.Length && (char.IsLetter(text[i + 1]) || text[i + 1] == '/' || text[i + 1] == '#') ? text.IndexOf('>', i + 1) : -1;
                string tag = close > 0 ? text.Substring(i + 1, close - i - 1) : null;
                if (tag == null || tag.Contains('<'))
                {
                    visible.Append(text[i]);
                    continue;
                }
                if (tag.StartsWith("link=", StringComparison.OrdinalIgnoreCase))
                {
                    openId = tag.Substring(5).Trim('"', '\'');
                    openStart = visible.Length;
                }
                else if (tag.Equals("/link", StringComparison.OrdinalIgnoreCase) && openId != null)
                {
                    links.Add(new TMP_LinkInfo(openId, visible.ToString(openStart, visible.Length - openStart), openStart));
                    openId = null;
                }
                i = close;
            }
            return new TMP_TextInfo { linkInfo = links.ToArray(), visibleText = visible.ToString() };
        }
    }

    public struct TMP_LinkInfo
    {
        private readonly string linkId;
        private readonly string linkText;
        internal readonly int firstCharacterIndex;

        internal TMP_LinkInfo(string linkId, string linkText, int firstCharacterIndex)
        {
            this.linkId = linkId;
            this.linkText = linkText;
            this.firstCharacterIndex = firstCharacterIndex;
        }

        internal int length => linkText.Length;

        public string GetLinkID() => linkId;

    }

    public static class TMP_TextUtilities
    {
        /// <summary>The index of the link under a screen position, or -1. A null camera means a screen-space
        /// overlay canvas, whose world space is in screen pixels.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            RectTransform rectTransform = text.rectTransform;
            Vector2 local;
            if (camera == null) local = rectTransform.InverseTransformPoint(position);
            else
            {
                Rect rect = rectTransform.rect;
                Vector3 a = camera.WorldToScreenPoint(rectTransform.TransformPoint(rect.min));
                Vector3 b = camera.WorldToScreenPoint(rectTransform.TransformPoint(rect.max));
                local = new Vector2(rect.xMin + (position.x - a.x) / (b.x - a.x) * rect.width, rect.yMin + (position.y - a.y) / (b.y - a.y) * rect.height);
            }
            int character = text.CharacterAt(local);
            TMP_LinkInfo[] links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
            {
                if (character >= links[i].firstCharacterIndex && character < links[i].firstCharacterIndex + links[i].length) return i;
            }
            return -1;
        }
    }
}
