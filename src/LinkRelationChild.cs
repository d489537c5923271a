/*
 * Connects an object to a LinkRelationParent that moves it while locked, and passes that movement
 * on to parents nested below it.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    public class LinkRelationChild : MonoBehaviour
    {
        public LinkRelationParent parent = null;
        public LinkRelationParent[] childs = null;
        public void SetLock(bool islock)
        {
            if (parent == null) return;
            parent.SetLock(islock);
        }

        public void BreakLinkRekation()
        {

        }

        public void FindLinkInChild(int count)
        {
            // Stops when the depth passes 4, which bounds chains of nested parents.
            if (count > 4) return;
            // GetComponentsInChildren also returns a component on this same GameObject.
            childs = gameObject.GetComponentsInChildren<LinkRelationParent>();
            if(childs != null) {
                count++;
            }
            foreach (var item in childs) {
                item.ForceUpdatePosLimite(count);
            }
        }
    }
}
