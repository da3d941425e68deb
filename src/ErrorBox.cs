/*
 * Keeps one error panel: a second copy destroys itself on Awake, Show fills the text and scrolls
 * to the top, and Hide clears the static reference so a new panel can register.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using QuabeRex;

public class ErrorBox : MonoBehaviour {

	private static ErrorBox _current = null;
	public static ErrorBox current
	{
		get{ return _current; }
	}

	public GameObject eventSystem;
	public ScrollRect scrollText;
	public Text textError;

	// Use this for initialization
	void Awake () {
		if (_current != null) {
			Destroy (this.gameObject);
			return;
		}
		_current = this;
    }

    void Start()
	{
		// The bundled event system is enabled only when the scene has none.
		if (EventSystem.current == null)
		{
			eventSystem.SetActive(true);
		}
	}

    public void Show(string error)
    {
        textError.text = error;
        scrollText.verticalNormalizedPosition = 1;
	}

	public void Hide()
	{
		_current = null;
		Destroy (this.gameObject);
    }
}
