/*
 * Once at Start, moves this canvas verticalOffset below the origin and sizes it as the square
 * inscribed in the circle where a horizontal plane at that depth cuts a sphere of sphereDiameter
 * centred on the origin.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResizeFloorCanvas : MonoBehaviour
{
    public float sphereDiameter = 100f;
    public float verticalOffset = 25f;
    private Canvas myCanvas;

    private void Awake()
    {
        myCanvas = GetComponent<Canvas>();
    }

    // Use this for initialization
    void Start()
    {
        resizeCanvas();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void resizeCanvas()
    {
        RectTransform rectTransform = myCanvas.transform as RectTransform;

        myCanvas.transform.position = new Vector3(0, -verticalOffset, 0);

        // Worked example: diameter 100 and offset 25 give 0.5, k = sqrt(0.75) ≈ 0.866, a circle
        // 86.6 across and a square side of 86.6 / √2 ≈ 61.2. verticalOffset must stay within half
        // of sphereDiameter, or the square root yields NaN.
        float normalizedVerticalOffset = verticalOffset * 2 / sphereDiameter;

        float k = Mathf.Sqrt(1 - normalizedVerticalOffset * normalizedVerticalOffset);

        float rectangleDiameter = sphereDiameter * k;

        Debug.unityLogger.Log(k);
        float newSize = rectangleDiameter / Mathf.Sqrt(2);

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newSize);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newSize);
    }
}
