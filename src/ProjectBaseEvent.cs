/*
 * Base component for scripted events; subclasses override Execute, which does nothing here.
 */
using UnityEngine;

public class ProjectBaseEvent : MonoBehaviour 
{
	public virtual void Execute()
	{

	}
}
