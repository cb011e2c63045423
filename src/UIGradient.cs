/*
 * Tints a Text graphic's vertices with a gradient running from the bottom to the top of each text
 * line, and leaves other graphics unchanged. ModifyText walks the vertices in order. It switches
 * to the next line's vertical bounds whenever the vertex index reaches that line's first character
 * times four vertices.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

 [AddComponentMenu ("UI/Effects/Gradient")]
 public class UIGradient : BaseMeshEffect {
     private const int k_vertsPerQuad = 4;
     [SerializeField]
     private Gradient m_gradient;

     public override void ModifyMesh (VertexHelper vh) {
         if (!IsActive ()) {
             return;
         }

         Text text = graphic as Text;
         if (text != null) {
             ModifyText (text, vh);
         }
     }

     void ModifyText (Text text, VertexHelper vh) {
         UnityEngine.TextGenerator tg = text.cachedTextGenerator;
         IList<UILineInfo> lines = tg.lines;
         if (lines.Count == 0) {
             return;
         }

         int lineIdx = 0;
         int lineCharIdxEnd = 0;
         UILineInfo lineInfo = lines [0];
         float bottomY = 0f;
         float topY = 0f;

         UIVertex vert = new UIVertex ();
         for (int vertIdx = 0; vertIdx < vh.currentVertCount; ++vertIdx) {
             if (vertIdx >= lineCharIdxEnd * k_vertsPerQuad && lineIdx < lines.Count) {
                 lineInfo = lines [lineIdx];

                 bottomY = lineInfo.topY - lineInfo.height;
                 topY = lineInfo.topY;

                 ++lineIdx;
                 if (lineIdx < lines.Count) {
                     lineCharIdxEnd = lines [lineIdx].startCharIdx;
                 }
             }

             vh.PopulateUIVertex (ref vert, vertIdx);
             // A line with top 0 and height 20 spans -20 to 0, so a vertex at -5 samples the
             // gradient at 0.75 and multiplies its own colour by the result.
             vert.color = (Color32)((Color)vert.color * m_gradient.Evaluate (Mathf.InverseLerp (bottomY, topY, vert.position.y)));
             vh.SetUIVertex (vert, vertIdx);
         }
     }
 }
