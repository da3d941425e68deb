/*
 * Global cutscene event that sends the chosen CutSceneSendEvent through QuabeRex.EventManager,
 * passing the enum member's name as the event string, so the name must match what listeners
 * register.
 */
using UnityEngine;

namespace CinemaDirector
{
		/// <summary>
		/// 이벤트 발송
		/// </summary>
		[CutsceneItem("Event", "Send Event", CutsceneItemGenre.GlobalItem)]
		public class SendEvent : CinemaGlobalEvent
		{
				public CutSceneSendEvent eventType = CutSceneSendEvent.None;
		
				public SendEvent ()
				{
			
				}
		
				public override void Trigger ()
				{
						if(eventType == CutSceneSendEvent.None)
						{
						    // None is the default value, so an item left unconfigured logs this
						    // error and sends nothing.
						    BelraNo.LogError("[SendEvent] event type is none");
						    return;
						}
						//지정된 타입으로 이벤트 발송
						QuabeRex.EventManager.ExecuteEvent(eventType.ToString());
				}
		}
}
