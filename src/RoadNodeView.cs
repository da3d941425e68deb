/*
 * Stores the RoadNodeModel assigned to this object; assigning a model has no other effect.
 */
using UnityEngine;
using Spine.Unity;

public class RoadNodeView : MonoBehaviour
{
	private RoadNodeModel _model;

	public RoadNodeView()
	{
	}

	public RoadNodeModel model {
		get {
			return this._model;
		}
		set {
			this._model = value;
		} 
	}
}
