/*
 * An event object with no behaviour beyond BaseEventObject's click handling.
 */
using UnityEngine;

public class JoinEventObject : BaseEventObject, IEventHandler
{
   
}
