/*
 * Gives each mirror object a reflective material on its MeshRenderer and orders all enabled
 * mirrors by world height, so that each material's renderQueue is 2000 plus its 1-based rank. All
 * instances share one static, doubly linked list kept in ascending y order. OnEnable inserts a
 * node through SetRenderQueue, OnDisable unlinks it through RemoveQueue, and Refresh moves an
 * enabled instance after its height changes. CompareDepth finds where a node goes and leaves the
 * result in frontNode and backNode. UpdateQueue then renumbers every node from a given point to
 * the tail. Start also makes sure a VirtualImageComponent is present.
 */
using UnityEngine;
using Torvania;

namespace VLabGeneralAbility
{
    public class PingMianJingAbility : MonoBehaviour
    {

        private Mirror mirror;
        [HideInInspector]
        public Material mat;

        private VirtualImageComponent vitualImageCom;


        /// <summary>
        /// Base of the render queue: the mirror at rank n gets minValue + n, so the third-lowest
        /// mirror gets 2003.
        /// </summary>
        private int minValue = 2000;
        private int maxValue = 5000;

        /// <summary>
        /// One entry of the shared list: Depth is the owner's world y, Index its 1-based rank, and
        /// LastNode and NextNode link to the lower and higher neighbours.
        /// </summary>
        private class QueueNode
        {
            public PingMianJingAbility PMJ;
            public float Depth;
            public int Index;
            public QueueNode NextNode;
            public QueueNode LastNode;

            public QueueNode() { }
            public QueueNode(PingMianJingAbility pmj, float depth) { PMJ = pmj; Depth = depth; }
        }
        /// <summary>
        /// Head of the list, shared by every instance; it is null when no instance is queued.
        /// </summary>
        private static QueueNode QNode = null;
        private QueueNode queueNode;
        /// <summary>
        /// Scratch outputs of CompareDepth: frontNode is the last node whose Depth is not greater
        /// than the new node's, and backNode is the first node whose Depth is greater; either one
        /// is null at that end of the list.
        /// </summary>
        private QueueNode frontNode;
        private QueueNode backNode;

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {

            // Repeats the Awake fallback so that Init also works when mat is null at the time of
            // the call.
            if (mat == null)
            {
                mat = new Material(ResourceHelper.LoadShader("Mirrors/Bumped Specular"));
                this.gameObject.GetComponent<MeshRenderer>().material = mat;
            }

            mat.SetFloat("_AlphaScale", 0.861f);
            mat.SetFloat("_ReflectScale", 1f);
            mat.SetFloat("_Saturation", 0.8f);
            mat.SetColor("_Color", new Color(0.3f, 0.3f, 0.3f, 0f));

            // Each call adds another Mirror component to the object.
            mirror = gameObject.AddComponent<Mirror>();
        }
       
        /// <summary>
        /// Awake runs before OnEnable, so mat exists by the time SetRenderQueue writes its
        /// renderQueue.
        /// </summary>
        private void Awake()
        {
            if (mat == null)
            {
                mat = new Material(ResourceHelper.LoadShader("Mirrors/Bumped Specular"));
                this.gameObject.GetComponent<MeshRenderer>().material = mat;
            }
        }
        private void Start()
        {
           
            vitualImageCom = gameObject.GetComponent<VirtualImageComponent>();
            if (!vitualImageCom)
            {
                vitualImageCom = gameObject.AddComponent<VirtualImageComponent>();
            }
        }
        private void OnEnable()
        {
            // Every enable builds a fresh node, so a re-enabled mirror is placed again by its
            // current height.
            SetRenderQueue();
        }

        private void OnDisable()
        {
            // Unlinks this mirror and renumbers the nodes above it; queueNode still holds the old
            // node afterwards.
            RemoveQueue(queueNode);
        }

        private void OnDestroy()
        {
            Destroy(vitualImageCom);
        }

        /// <summary>
        /// 设置镜面颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            mat.SetColor("_Color", color);
        }

        /// <summary>
        /// 设置反射参数
        /// </summary>
        /// <param name="value">0~1</param>
        public void SetReflectionCoefficient(float value)
        {
            mat.SetFloat("_ReflectScale", value);
        }

        /// <summary>
        /// 设置镜面透明度
        /// </summary>
        /// <param name="value">0.2~1</param>
        public void SetAlphaCoefficient(float value)
        {
            mat.SetFloat("_AlphaScale", value);
        }

        /// <summary>
        /// 设置饱和度
        /// </summary>
        /// <param name="value">0~1</param>
        public void SetSaturationCoefficient(float value)
        {
            mat.SetFloat("_Saturation", value);
        }

        /// <summary>
        /// 排队已有的镜子
        /// </summary>
        public void Refresh()
        {
            // Disabled mirrors are not in the list, so there is nothing to move.
            if (!isActiveAndEnabled) return;
            // Unlinking first and then inserting again repositions the existing node; the three
            // branches below match those in SetRenderQueue.
            RemoveQueue(queueNode);
            if (QNode == null)
            {
                QNode = queueNode;
                QNode.Depth = transform.position.y;
                QNode.Index = 1;
                QNode.LastNode = null;
                QNode.NextNode = null;
                QNode.PMJ.mat.renderQueue = minValue + QNode.Index;
            }
            else if (QNode != null)
            {
                queueNode.Depth = transform.position.y;
                frontNode = null;
                backNode = null;
                CompareDepth(QNode, queueNode);
                // backNode equal to the head means this mirror is lower than every other mirror:
                // it becomes the head with Index 1, and the old head and everything after it shift
                // up by one.
                if (backNode == QNode)
                {
                    QNode = queueNode;
                    backNode.LastNode = QNode;
                    queueNode.LastNode = null;
                    queueNode.NextNode = backNode;
                    queueNode.Index = 1;
                    queueNode.PMJ.mat.renderQueue = minValue + queueNode.Index;
                    UpdateQueue(backNode, backNode.Index + 1);
                }
                else if (backNode == null)
                {
                    // No higher node was found, so the mirror is appended after frontNode and
                    // nothing else needs renumbering.
                    frontNode.NextNode = queueNode;
                    queueNode.LastNode = frontNode;
                    queueNode.NextNode = null;
                    queueNode.Index = frontNode.Index + 1;
                    queueNode.PMJ.mat.renderQueue = minValue + queueNode.Index;
                }
                else if (frontNode != null && backNode != null)
                {
                    // Splices the node between frontNode and backNode. With mirrors at y 1, 3 and
                    // 5 and a new one at y 2, the new one gets Index 2 (2002), and the ones at 3
                    // and 5 move to 2003 and 2004.
                    frontNode.NextNode = queueNode;
                    backNode.LastNode = queueNode;
                    queueNode.LastNode = frontNode;
                    queueNode.NextNode = backNode;
                    queueNode.Index = frontNode.Index + 1;
                    queueNode.PMJ.mat.renderQueue = minValue + queueNode.Index;
                    UpdateQueue(backNode, backNode.Index + 1);
                }
            }
        }

        /// <summary>
        /// 设置像素的渲染顺序
        /// </summary>
        public void SetRenderQueue()
        {
            // First mirror queued: it becomes the head with Index 1, which is render queue 2001.
            if (QNode == null)
            {
                QNode = new QueueNode();
                QNode.Depth = transform.position.y;
                QNode.Index = 1;
                QNode.PMJ = this;
                QNode.LastNode = null;
                QNode.NextNode = null;
                QNode.PMJ.mat.renderQueue = minValue + QNode.Index;
                queueNode = QNode;
            }
            else if (QNode != null)
            {
                // Placed exactly as in Refresh, except that a new node is created here.
                queueNode = new QueueNode(this, transform.position.y);
                frontNode = null;
                backNode = null;
                CompareDepth(QNode, queueNode);
                if (backNode == QNode)
                {
                    QNode = queueNode;
                    backNode.LastNode = QNode;
                    queueNode.LastNode = null;
                    queueNode.NextNode = backNode;
                    queueNode.Index = 1;
                    queueNode.PMJ.mat.renderQueue = minValue + queueNode.Index;
                    UpdateQueue(backNode, backNode.Index + 1);
                }
                else if (backNode == null)
                {
                    frontNode.NextNode = queueNode;
                    queueNode.LastNode = frontNode;
                    queueNode.NextNode = null;
                    queueNode.Index = frontNode.Index + 1;
                    queueNode.PMJ.mat.renderQueue = minValue + queueNode.Index;
                }
                else if (frontNode != null && backNode != null)
                {
                    frontNode.NextNode = queueNode;
                    backNode.LastNode = queueNode;
                    queueNode.LastNode = frontNode;
                    queueNode.NextNode = backNode;
                    queueNode.Index = frontNode.Index + 1;
                    queueNode.PMJ.mat.renderQueue = minValue + queueNode.Index;
                    UpdateQueue(backNode, backNode.Index + 1);
                }
            }
        }

        /// <summary>
        /// 比较深度值
        /// </summary>
        /// <param name="q1"></param>
        /// <param name="q2"></param>
        /// <param name="parent"></param>
        private void CompareDepth(QueueNode q1, QueueNode q2,QueueNode parent=null)
        {
            if (q1 == null)
            {
                backNode = null;
            }
            else
            {
                // Walks from the head while the new depth is not below the visited node's depth;
                // because the test is strict, a mirror at the same height as existing ones goes
                // after them.
                if (q2.Depth < q1.Depth)
                {
                    backNode = q1;
                }
                else
                {
                    frontNode = q1;
                    CompareDepth(q1.NextNode, q2);
                }
            }
        }

        /// <summary>
        ///更改队列序列 
        /// </summary>
        /// <param name="q1">需要更改的节点</param>
        /// <param name="index">值</param>
        private void UpdateQueue(QueueNode q1,int index)
        {
            // Assigns consecutive indices from q1 to the tail, recursing once per node, and writes
            // each material's renderQueue on the way.
            q1.Index = index;
            q1.PMJ.mat.renderQueue = minValue + q1.Index;
            if (q1.NextNode != null)
            {
                UpdateQueue(q1.NextNode, index + 1);
            }
        }
        private void RemoveQueue(QueueNode q1)
        {
            // When the head is removed, the next node becomes the head and the tail is renumbered
            // one lower, so the old rank 2 becomes 1; a list with a single node becomes empty.
            if (q1 == QNode)
            {
                if (QNode.NextNode != null)
                {
                    QNode = q1.NextNode;
                    QNode.LastNode = null;
                    UpdateQueue(q1.NextNode, q1.NextNode.Index - 1);
                }
                else
                {
                    QNode = null;
                }
            }
            else
            {
                // Removing the tail leaves every other rank unchanged, so no renumbering is
                // needed.
                if (q1.NextNode == null && q1.LastNode != null)
                {
                    QueueNode lastNode = q1.LastNode;
                    lastNode.NextNode = null;
                }
                else if (q1.NextNode != null && q1.LastNode != null)
                {
                    QueueNode lastNode = q1.LastNode;
                    QueueNode nextNode = q1.NextNode;
                    lastNode.NextNode = q1.NextNode;
                    nextNode.LastNode = q1.LastNode;
                    // Closes the gap by lowering every following index by one.
                    UpdateQueue(q1.NextNode, q1.NextNode.Index - 1);
                }
            }
        }

    }
}
