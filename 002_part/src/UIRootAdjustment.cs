using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootAdjustment : MonoBehaviour
{
    private UIRoot mRoot;
    private UIPanel mPanel;
    /// <summary>
    /// Manual height that the root is designed around.
    /// </summary>
    public int targetHeight = 800; // we assume that the root is at 800 height and set at the manual resolution
    public float screenRatio = 1.5f;

    void Awake()
    {
        mRoot = GetComponent<UIRoot>();
    }

    void Update()
    {
        // A screen wider than the ratio (height < width * 1.5) leaves manualHeight unchanged.
        if (Screen.width * screenRatio > Screen.height)
        {
            // current handheld aspect ratio is lower than targetScreenRatio, keep at same scale as current
            return;
        }
        else
        {
            // calculate NGUI ui size from original target height, and keep the current aspect ratio. 
            mRoot.manualHeight = Mathf.RoundToInt(targetHeight * ((float)Screen.height / (float)Screen.width));
        }
    }
}
