/*
 * Holds a collection model and can shrink its object to a tenth of full size, then restore the
 * saved scale.
 */
using UnityEngine;

public class Collection : MonoBehaviour
{
    CollectionModel _model;
    Vector3 _originalScale = new Vector3();
    bool _scaleFlag ;

    public CollectionModel model
    {
        get
        {
            return _model;
        }
        set
        {
            _model = value;
        }
    }

    public void ScaleForPlank(bool isRecover)
    {
        if (isRecover)
        {
            if (_scaleFlag == true)
            {
                transform.localScale = _originalScale;
            }
        }
        else
        {
            // Only the first shrink saves the scale; the flag is never cleared, so restores can
            // repeat but a second shrink is ignored.
            if (_scaleFlag == false)
            {
                _scaleFlag = true;
                _originalScale = transform.localScale;
                transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            }
        }
    }
}
