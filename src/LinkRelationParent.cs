/*
 * Makes registered LinkRelationChild objects follow this transform while it is locked. Three
 * parallel lists hold the children, their positions relative to this transform, and their
 * rotations at the moment of locking. These lists must stay index-aligned. SetLock(true) captures
 * those values and the current rotation. While locked, each Update puts every child back into
 * place and asks it to pass the movement on to parents nested below it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace VLabGeneralAbility
{
    public class LinkRelationParent : MonoBehaviour
    {
        private bool isLock = false;
        private List<LinkRelationChild> objList = new List<LinkRelationChild>();
        private List <Vector3> posList = new List<Vector3>();
        private List<Quaternion> rotaList = new List<Quaternion>();
        /// <summary>
        /// Holds this object's rotation when SetLock(true) was last called.
        /// </summary>
        private Quaternion target;

        private void Update()
        {
            ForceUpdatePosittion();
        }

        public void ForceUpdatePosittion()
        {
            if (isLock) {
                for (int i = 0; i < objList.Count; i++) {
                    objList[i].transform.position = transform.TransformPoint(posList[i]);
                    // Applies only the rotation this parent has made since locking. For example,
                    // if the parent has turned 90 degrees about Y since then, each child ends up
                    // turned 90 degrees about Y from its locked rotation.
                    objList[i].transform.rotation = transform.rotation * Quaternion.Inverse(target) * rotaList[i];
                    objList[i].FindLinkInChild(0);
                }
            }
        }

        /// <summary>
        /// The same as ForceUpdatePosittion, but it carries a depth counter that FindLinkInChild
        /// uses to stop the recursion.
        /// </summary>
        public void ForceUpdatePosLimite(int count)
        {
            if (isLock) {
                count++;
                for (int i = 0; i < objList.Count; i++) {
                    objList[i].transform.position = transform.TransformPoint(posList[i]);
                    objList[i].transform.rotation = transform.rotation * Quaternion.Inverse(target) * rotaList[i];
                    objList[i].FindLinkInChild(count);
                }
            }
        }

        public void SetLock(bool islock)
        {
            isLock = islock;
            // Unlocking just stops the updates. Locking again captures fresh offsets, so moves
            // made while unlocked are kept.
            if(islock == true) {
                for (int i = 0; i < objList.Count; i++) {
                    Vector3 tmp = transform.InverseTransformPoint(objList[i].transform.position);
                    posList[i] = tmp;
                    var temp = objList[i].transform.rotation;
                    rotaList[i] = temp;
                }
                target = transform.rotation;
            }
        }

        /// <summary>
        /// 建立连接关系
        /// </summary>
        /// <param name="child"></param>
        public void BiuldLinkRelation(LinkRelationChild child)
        {
            // Ignores duplicates. New slots start at zero, so a child added while already locked
            // jumps to this object's origin until the next SetLock(true).
            if (!objList.Contains(child)) {
                child.parent = this;
                objList.Add(child);
                posList.Add(Vector3.zero);
                rotaList.Add(Quaternion.identity);
            }
        }

        public void BreakLinkRekation(LinkRelationChild child)
        {
            // Removes the same index from all three lists to keep them aligned.
            if (objList.Contains(child)) {
                int index = objList.IndexOf(child);
                objList.RemoveAt(index);
                posList.RemoveAt(index);
                rotaList.RemoveAt(index);
                child.parent = null;
            }
        }

        
    }
}
