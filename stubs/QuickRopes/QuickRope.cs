// Stand-in for PicoGames QuickRopes' rope as the maker changed it: Create takes a callback that
// configures the new rope before its links are built, and the rope pays links out or in at its
// Velocity with the player loop, or one at a time through Extend and Retract. It draws nothing and
// solves no physics: the links lie on the rope's line, linkSpacing apart, and the two end links stay.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PicoGames.QuickRopes
{
    public class QuickRope : MonoBehaviour
    {
        public enum ColliderType
        {
            Sphere,
            Box,
            Capsule
        }

        readonly List<Link> m_Links = new List<Link>();
        GameObject m_Prefab;
        float m_PrefabScale = 1f;
        Vector3 m_Direction = Vector3.down;
        float m_Fed;

        public ColliderSettings defaultColliderSettings = new ColliderSettings();
        public bool canResize;
        public int maxLinkCount = 128;

        /// <summary>Units a second paid out (positive) or in (negative) each frame until it is set to 0.</summary>
        public float Velocity { get; set; }
        public float linkSpacing { get; private set; } = 1f;
        public int ActiveLinkCount => m_Links.Count;
        public Link[] Links => m_Links.ToArray();

        public static QuickRope Create(Vector3 start, GameObject prefab, float linkSpacing, float prefabScale, Action<QuickRope> configure) =>
            Create(new GameObject("Rope"), start, start, prefab, linkSpacing, prefabScale, configure);

        public static QuickRope Create(GameObject ropeObj, Vector3 position, GameObject prefab, float linkSpacing, float prefabScale, Action<QuickRope> configure) =>
            Create(ropeObj, position, position, prefab, linkSpacing, prefabScale, configure);

        public static QuickRope Create(Vector3 pointA, Vector3 pointB, GameObject prefab, float linkSpacing, float prefabScale, Action<QuickRope> configure) =>
            Create(new GameObject("Rope"), pointA, pointB, prefab, linkSpacing, prefabScale, configure);

        /// <summary>A rope on ropeObj with links from pointA towards pointB (world space), one where the points meet.</summary>
        public static QuickRope Create(GameObject ropeObj, Vector3 pointA, Vector3 pointB, GameObject prefab, float linkSpacing, float prefabScale, Action<QuickRope> configure)
        {
            var rope = ropeObj.AddComponent<QuickRope>();
            rope.m_Prefab = prefab;
            rope.m_PrefabScale = prefabScale;
            rope.linkSpacing = linkSpacing;
            if (pointA != pointB) rope.m_Direction = (pointB - pointA).normalized;
            configure?.Invoke(rope);
            int count = Math.Min(Mathf.FloorToInt(Vector3.Distance(pointA, pointB) / linkSpacing + 0.001f) + 1, rope.maxLinkCount);
            for (int i = 0; i < count; i++)
                rope.m_Links.Add(rope.NewLink(pointA + rope.m_Direction * (linkSpacing * i)));
            return rope;
        }

        /// <summary>From link centre to link centre, first to last.</summary>
        public float GetLength() => Math.Max(m_Links.Count - 1, 0) * linkSpacing;

        /// <summary>Pays the rope out by speed times the frame time; a whole link paid out adds one (one a call at most).</summary>
        public void Extend(float speed)
        {
            if (canResize) Feed(speed * Time.deltaTime);
        }

        /// <summary>Takes one link in at once while more than minLinkCount (and the two ends) remain.</summary>
        public void Retract(int minLinkCount)
        {
            if (!canResize || m_Links.Count <= Math.Max(minLinkCount, 2)) return;
            m_Fed = 0f;
            RemoveLink();
        }

        public void ResizeColliderSetting(float height)
        {
            defaultColliderSettings.height = height;
            foreach (Link link in m_Links)
            {
                var capsule = link.Rigidbody.GetComponent<CapsuleCollider>();
                if (capsule != null) capsule.height = height;
            }
        }

        void Update()
        {
            if (canResize && Velocity != 0f) Feed(Velocity * Time.deltaTime);
        }

        void Feed(float distance)
        {
            m_Fed += distance;
            if (m_Fed >= linkSpacing)
            {
                m_Fed = 0f;
                if (m_Links.Count < maxLinkCount) AddLink();
            }
            else if (m_Fed <= -linkSpacing)
            {
                m_Fed = 0f;
                if (m_Links.Count > 2) RemoveLink();
            }
        }

        /// <summary>A new link comes out next to the first; the links after it move one spacing along.</summary>
        void AddLink()
        {
            Vector3 step = m_Direction * linkSpacing;
            for (int i = 1; i < m_Links.Count; i++) m_Links[i].Rigidbody.transform.position += step;
            m_Links.Insert(1, NewLink(m_Links[0].Rigidbody.transform.position + step));
        }

        void RemoveLink()
        {
            Destroy(m_Links[1].Rigidbody.gameObject);
            m_Links.RemoveAt(1);
            for (int i = 1; i < m_Links.Count; i++) m_Links[i].Rigidbody.transform.position -= m_Direction * linkSpacing;
        }

        /// <summary>A link on the rope's layer: the prefab's copy, or a bare object, with a Rigidbody and the configured collider.</summary>
        Link NewLink(Vector3 position)
        {
            GameObject link = m_Prefab != null ? Instantiate(m_Prefab) : new GameObject("Link");
            link.layer = gameObject.layer;
            link.transform.SetParent(transform, true);
            link.transform.position = position;
            link.transform.localScale = Vector3.one * m_PrefabScale;
            Rigidbody body = link.GetComponent<Rigidbody>();
            if (body == null) body = link.AddComponent<Rigidbody>();
            if (link.GetComponent<Collider>() == null && defaultColliderSettings != null) defaultColliderSettings.AddTo(link);
            return new Link(body);
        }
    }
}
