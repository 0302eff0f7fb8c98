/*
 * Represents one toolbar button that shows the left-click material's item sprite. When its key is
 * pressed, or at start if toggleOnStart is set, it lights its highlight and hands itself to the
 * scene's MouseInteraction through Use.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolbarSlot : MonoBehaviour
{
    public PixelMaterial leftClick;
    public bool nullIsDelete = true;
    public PixelMaterial rightClick;
    public PixelTool tool;

    [SerializeField] private KeyCode listenToInput;
    [SerializeField] private GameObject onActive;
    public GameObject inputUsed;
    [SerializeField] private Image itemToRender;
    [SerializeField] private bool toggleOnStart;

    private MouseInteraction mouseInteraction;

    private void Start()
    {
        mouseInteraction = FindObjectOfType<MouseInteraction>();

        if (leftClick != null)
            itemToRender.sprite = leftClick.itemSprite;

        if (toggleOnStart)
            OnSelect();
    }

    public void Update()
    {
        if (Input.GetKeyDown(listenToInput))
            OnSelect();
    }

    public void OnSelect()
    {
        onActive.SetActive(true);
        mouseInteraction.Use(this);
    }
    /// <summary>
    /// Deselection only hides the highlight object and does not notify MouseInteraction.
    /// </summary>
    public void OnDeselect()
    {
        onActive.SetActive(false);
    }
}
