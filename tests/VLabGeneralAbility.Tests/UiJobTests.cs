/*
 * Checks three UI helpers: a text effect that bends label vertices around a cylinder, a floating
 * TextMeshPro reading, and a pair of blades that turn open over frames. CurvedLabel builds the
 * cylinder from the hierarchy, with the axis at the root and the canvas in front of it. Bent
 * pushes a single triangle through the effect's ModifyMesh the way a graphic's mesh pass does. The
 * blade test steps the player loop and reads rotations both mid-turn and at rest.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace VLabGeneralAbility.Tests
{
    /// <summary>One test a job of the UI widgets (A7), through the player loop, the SR input and pointer stand-ins and the lab's files.</summary>
    public partial class UiJobTests
    {
        /// <summary>A curved label: the cylinder's axis, a holder, a canvas one unit in front of the axis and the text on it.</summary>
        internal static CurveText CurvedLabel(Vector3 axis)
        {
            var root = new GameObject("axis");
            root.transform.position = axis;
            GameObject canvas = ChargeJobTests.Child(ChargeJobTests.Child(root, "holder"), "Canvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
            canvas.transform.localPosition = new Vector3(0, 0, -1);
            GameObject text = ChargeJobTests.Child(canvas, "Text");
            text.AddComponent<TextMeshProUGUI>().text = "label";
            return text.AddComponent<CurveText>();
        }

        /// <summary>A mesh of one triangle in the text's local space, as a graphic hands it to its mesh effects.</summary>
        internal static List<UIVertex> Bent(CurveText curve, params Vector3[] points)
        {
            var vh = new VertexHelper();
            foreach (Vector3 point in points) vh.AddVert(new UIVertex { position = point });
            vh.AddTriangle(0, 1, 2);
            // ModifyMesh rewrites the helper's vertices in place; the stream read back holds the
            // three vertices of the one triangle in order.
            curve.ModifyMesh(vh);
            var stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            return stream;
        }

        [Fact]
        public void TextIsBentAroundTheCylinderOnlyWhileItBends()
        {
            CurveText curve = CurvedLabel(new Vector3(960, 0, 0));
            Vector3[] flat = { Vector3.zero, new Vector3(1, 0.2f, 0), new Vector3(-1, 0, 0) };
            // With IsBend false, the vertices come back unchanged.
            Assert.Equal(flat, Bent(curve, flat).ConvertAll(v => v.position));

            curve.IsBend = true;
            List<UIVertex> bent = Bent(curve, flat);
            Lab.Near(Vector3.zero, bent[0].position);
            // A vertex at x 1 lands 45 degrees around the radius-1 cylinder: x becomes sin 45°, z
            // grows by 1 - cos 45°, and y is kept. The vertex at x -1 mirrors it.
            Lab.Near(new Vector3(Mathf.Sqrt(0.5f), 0.2f, 1 - Mathf.Sqrt(0.5f)), bent[1].position);
            Lab.Near(new Vector3(-Mathf.Sqrt(0.5f), 0, 1 - Mathf.Sqrt(0.5f)), bent[2].position);
            ChargeJobTests.Remove(curve.transform.root);
        }

        [Fact]
        public void FloatingTextIsCreatedAndStyled()
        {
            var holder = new GameObject("reading");
            holder.transform.position = new Vector3(965, 0, 0);
            var ctrl = holder.AddComponent<TextMeshProCtrl>();
            ctrl.Init(holder);
            ctrl.SetText("5 V");
            ctrl.SetPosition(new Vector3(0, 0.1f, 0));
            ctrl.SetEulerAngles(new Vector3(0, 90, 0));
            ctrl.SetFontSize(2);
            ctrl.SetFontColor(Color.red);

            TextMeshPro text = holder.transform.Find("GameObject").GetComponent<TextMeshPro>();
            // Init creates a child named GameObject that holds the TextMeshPro, on layer 8,
            // centred, with a cloned font asset.
            Assert.Equal(8, text.gameObject.layer);
            Assert.Equal(TextAlignmentOptions.Center, text.alignment);
            Assert.Equal("MicrosoftYaHeiSDF(Clone)", text.font.name);
            Assert.Equal("5 V", text.text);
            Lab.Near(new Vector3(0, 0.1f, 0), text.transform.localPosition);
            Lab.Near(new Vector3(0, 90, 0), text.transform.localEulerAngles);
            Assert.Equal((2f, Color.red), (text.fontSize, text.color));
            ChargeJobTests.Remove(holder.transform);
        }

        [Fact]
        public void TwoBladesTurnOpenTogetherAndBackFromWhereTheyStarted()
        {
            var root = new GameObject("blades");
            root.transform.position = new Vector3(970, 0, 0);
            Transform left = ChargeJobTests.Child(ChargeJobTests.Child(root, "BoPian01"), "BoPian01").transform;
            Transform right = ChargeJobTests.Child(ChargeJobTests.Child(root, "BoPian02"), "BoPian02").transform;
            // The right blade starts turned 180 about y, so opening by 90 ends it at 270 while the
            // left blade ends at -90.
            right.rotation = Quaternion.Euler(0, 180, 0);
            var blades = root.AddComponent<BoPianCtrl>();
            blades.Init(root.transform);

            blades.PaillonsRotateV2(90);
            Lab.Step(50);
            // 36 degrees after 50 steps fits 0.72 a step, which completes the 90 by step 125,
            // within the 130 stepped.
            Assert.Equal(36f, Quaternion.Angle(Quaternion.identity, left.rotation), 1);
            Lab.Step(80);
            Assert.True(left.rotation == Quaternion.Euler(0, -90, 0));
            Assert.True(right.rotation == Quaternion.Euler(0, 270, 0));

            // A second call of 30 is measured from the start, not added, so the blades come back
            // to -30 and 210.
            blades.PaillonsRotateV2(30);
            Lab.Step(130);
            Assert.True(left.rotation == Quaternion.Euler(0, -30, 0));
            Assert.True(right.rotation == Quaternion.Euler(0, 210, 0));
            ChargeJobTests.Remove(root.transform);
        }
    }
}
