/*
 * Holds Inspector-assigned UI references for one task entry, including one image for each engine
 * and quality level.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.RenderView
{
    class TaskObjectGroup : MonoBehaviour
    {
        public Image BGImg;
        public Image Img;
        public Text InfoText;
        public Text TaskIndex;
        public Button CancelButton;
        public GameObject ShowPanel;
        public Image HrayStandardImg;
        public Image HrayHighImg;
        public Image VrayStandardImg;
        public Image VrayHighImg;
        public Image VrayCustomImg;
    }
}
