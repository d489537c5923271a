/*
 * Describes one cursor style by ID, name, asset path and priority, and loads its texture when
 * built with those values. A file under StreamingAssets named by the path plus ".png" takes
 * precedence and is read in a coroutine. Otherwise the path is loaded from Resources at once.
 * Either way the texture is stored and CursorStyleManager.OnCursorTexLoaded is handed this style.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
namespace VLabGeneralAbility
{
    public class CursorStyle
    {
        /// <summary>
        /// 全局唯一ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 名字
        /// </summary>
        public string name;
        /// <summary>
        /// 资源路径
        /// </summary>
        public string xPath;
        /// <summary>
        /// 优先级
        /// </summary>
        public int priority;

        public Texture2D cursorTex;

        /// <summary>
        /// Leaves every field at its default and loads no texture.
        /// </summary>
        public CursorStyle()
        {
        }

        public CursorStyle(int _id, string _name, string _xPath, int _priority)
        {
            ID = _id;
            name = _name;
            xPath = _xPath;
            priority = _priority;

            Init();
        }


        private void Init()
        {
            LoadCursorTexByPath(xPath);
        }

        private void LoadCursorTexByPath(string path)
        {
            // A style with no path gets no texture and sends no notification.
            if (string.IsNullOrEmpty(path))
                return;


            var tex = new Texture2D(30, 30);

            // For example, path "Cursors/Hand" is checked as "<StreamingAssets>/Cursors/Hand.png",
            // while Resources is given "Cursors/Hand" with no extension.
            string streamPath = Path.Combine(Application.streamingAssetsPath, path + ".png");

            // 先查找StreamResource文件夹是否有自定义类型
            if (File.Exists(streamPath))
            {
                // Loaded asynchronously, so cursorTex stays null until the coroutine finishes, and
                // stays null if the load fails; a style already shown gets the texture once loaded.
                CoroutineHelper.Instance.StartCoroutine(LoadCursorInStreamingAsset(streamPath, SetCursorTex));
            }
            else
            {
                // 文件夹没有的话直接加载
                tex = Resources.Load(path) as Texture2D;
                // Resources.Load returns null when nothing exists at the path, and the manager is
                // still notified, with a null texture.
                SetCursorTex(tex);
            }


        }

        private IEnumerator LoadCursorInStreamingAsset(string _path, UnityAction<Texture2D> _action)
        {
            // WWW needs the file scheme to read a local path.
            WWW _www = new WWW("file://" + _path);
            yield return _www;

            // 代表直接加载成功
            if (_www != null && string.IsNullOrEmpty(_www.error))
            {
                // When the load fails this callback never runs, so the manager receives no
                // notification for this style.
                if (_action != null)
                    _action(_www.texture);
            }
            else
            {
                // 加载失败 给出错误日志
                Debug.LogError(string.Format("加载外部图片失败！错误： {0}", _www.error));
            }

            if (_www.isDone)
            {
                _www.Dispose();
            }
        }

        private void SetCursorTex(Texture2D _tex)
        {
            cursorTex = _tex;
            CursorStyleManager.OnCursorTexLoaded(this);
        }
    }
}
