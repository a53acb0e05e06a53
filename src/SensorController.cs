/*
 * Relays Unity's trigger enter, exit and stay callbacks as C# events, so that a component such as
 * PlayerController can react to this collider. A callback is raised only when its event has a
 * subscriber and the other collider passes GameHelper.CheckTag with this sensor's targetTags.
 */
using UnityEngine;

public class SensorController : MonoBehaviour
{
    public event System.Action<Collider> TriggerEnter;
    public event System.Action<Collider> TriggerExit;
	public event System.Action<Collider> TriggerStay;

    [Tooltip("targetTags")]
    public string[] targetTags;
    /// <summary>
    /// When set, each relayed callback is logged with the other collider's GameObject as context.
    /// </summary>
    public bool enableDebug = false;

    private void OnTriggerEnter(Collider other)
    {
        if (TriggerEnter != null && GameHelper.CheckTag(other,targetTags))
        {
			if(enableDebug){
				Debug.Log("SensorController OnTriggerEnter " + other.name, other.gameObject);
			}
            TriggerEnter(other);
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (TriggerExit != null && GameHelper.CheckTag(other, targetTags))
        {
			if(enableDebug){
				Debug.Log("SensorController OnTriggerExit " + other.name, other.gameObject);
			}
            TriggerExit(other);
        }
    }
	
	void OnTriggerStay(Collider other){
        if (TriggerStay != null && GameHelper.CheckTag(other, targetTags))
        {
			if(enableDebug){
				Debug.Log("SensorController OnTriggerStay " + other.name, other.gameObject);
			}
            TriggerStay(other);
        }
	}
}
