/*
 * Debug button that can be dragged anywhere on the canvas. A click that is not part of a drag
 * opens the cheat panel when one is not already open. Every 3 seconds of unscaled time, it pulls
 * the button back inside the screen when its anchored position reaches or passes half the screen
 * size on an axis. The pulled-back position is 60 units in from that edge.
 */
using QuabeRex.Purchase;
using QuabeRex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CheatNewVersion : MonoBehaviour,IPointerDownHandler,IDragHandler
{
    public Button cheatBtn;
    public GameObject _canvasObj;
    private bool _isDrag;
    private RectTransform _canvasRect;
    private bool _btnPosCheck;
    private float _btnCheckCD;
    private float _screenWidth;
    private float _screenHeight;
    // Use this for initialization
    void Awake()
    {
        _btnPosCheck = false;
    }
    void Start()
    {
        _isDrag = false;
        _canvasRect = _canvasObj.GetComponent<RectTransform>();
        _btnCheckCD = 3f;
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        cheatBtn.onClick.AddListener(() =>
        {
            // OnPointerDown clears the drag flag and OnDrag sets it, so releasing the pointer
            // after a drag does not count as a click.
            if (_isDrag)
                return;
            // The scene lookup keeps a second cheat panel from opening over one that is already
            // shown.
            if (PopupPanelManager.Current != null && GameObject.Find("UI/Box/CheatPanel") == null)
            {
                PopupPanelManager.Current.ShowCheatBox();
            }
        });
        _btnPosCheck = true;
    }

    // Update is called once per frame
    void Update()
    {
        // The screen size is read every frame, so rotation or a resize is picked up before the
        // next check.
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;
        if (_btnPosCheck)
        { 
            // Unscaled time keeps the check running while the game's time scale is zero.
            _btnCheckCD -= Time.unscaledDeltaTime;
            if (_btnCheckCD <= 0)
            {
                var pos = cheatBtn.GetComponent<RectTransform>().anchoredPosition;
                var posX = pos.x;
                var posY = pos.y;
                // For example, on a screen 1080 wide, posX 600 is at least 540, so it becomes 540
                // - 60 = 480.
                if (posX >= _screenWidth / 2 || posX <= -(_screenWidth / 2))
                {
                    if (posX > 0)
                    {
                        posX = _screenWidth / 2-60;
                    }
                    else
                    {
                        posX = -_screenWidth / 2+60;
                    }
                }
                if (posY >= _screenHeight / 2 || posY <= -(_screenHeight / 2))
                {

                    if (posY > 0)
                    {
                        posY = _screenHeight / 2-60;
                    }
                    else
                    {
                        posY = -_screenHeight / 2+60;
                    }
                }
                cheatBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
                _btnCheckCD = 3f;
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isDrag = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        _isDrag = true;

        Vector2 localPos;
        // A null camera is the form used for a screen-space overlay canvas, and the button follows
        // the pointer only when the point maps into the canvas rectangle.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _canvasRect,
            eventData.position,
            null,
            out localPos))
        {
            cheatBtn.GetComponent<RectTransform>().anchoredPosition = localPos;
        }
    }
}
