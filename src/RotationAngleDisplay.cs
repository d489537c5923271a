/*
 * Shows rotation progress as a fill image on a canvas prefab created under this object. Init must
 * run first, because it creates the canvas, hides it and finds the image at imagePath.
 */
using LabFramework;
using LabFramework.Algorithm;
using UnityEngine;
using UnityEngine.UI;

namespace VLabGeneralAbility {
    public class RotationAngleDisplay: MonoBehaviour {
        private float currentAmout = 0;

        private GameObject angleCanvas;

        private Image processImage;

        public void Init(string ResPath,string imagePath, Quaternion rotation, Vector3 position, Vector3 scale) {
            GameObject go = ResourceHelper.Load<GameObject>(ResPath);
            angleCanvas = Instantiate(go);
            InitAngleCanvas(angleCanvas, rotation, position, scale);
            processImage = angleCanvas.transform.Find(imagePath).GetComponent<Image>();
        }

        private void InitAngleCanvas(GameObject go, Quaternion rotation, Vector3 position, Vector3 scale) {
            go.transform.SetParent(transform);
            go.transform.rotation = rotation;
            go.transform.localPosition = position;
            go.transform.localScale = scale;
            SetAngleCanvasActive(false);
            
        }

        public void SetAngleCanvasActive(bool isActive) {
       
            angleCanvas.gameObject.SetActive(isActive);
        }
 

        /// <summary>
        /// Inputs from 0 to 100 add to the stored amount, and the fill never shrinks. With 30
        /// stored, an input of 20 sets the fill to 0.5, and a later 10 raises it to 0.6.
        /// </summary>
        public void SetAngle(float process) {
            if (process >= 0 && process <= 100) {
                if (processImage.fillAmount < ((currentAmout + process) / 100)) {
                    processImage.fillAmount = (currentAmout + process) / 100;
                }
                currentAmout = processImage.fillAmount * 100;
            }
        }
    }
}
