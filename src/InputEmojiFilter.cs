/*
 * Hooks the validation of an InputField on the same object and rejects UTF-16 surrogate
 * characters, which covers most emoji, so they never enter the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputEmojiFilter : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        InputField Name = this.GetComponent<InputField>();
        if (Name != null)
        {
            Name.onValidateInput += ValidateInput;
        }
    }

    private char ValidateInput(string text, int charindex, char addedchar) 
    {
        if(char.IsSurrogate(addedchar))
        {
            // Returning the null character tells the InputField to drop the typed character.
            return '\0';
        }
        return addedchar;
    }
}
