/*
 * Eliminates a train ticket: with an active train the ticket flies toward the head carriage,
 * otherwise it switches to its eliminate state, and the command ends once the ticket reports done
 * or there is no head carriage.
 */
using UnityEngine;

public class ElimTicketCmd:ElimElementCmd {

	private ElementTrainTicket _ticket;
	private ElementTrainCarriage _trainHead;
	private GridModel _gridModel;
	
	public ElimTicketCmd(ElementModel element):base( element, 0 ) {}
	public override void Start() {
		base.Start();

		var model = LevelController.Current.currGridView.model.trainModel.GetTrainHead();
		_ticket = LevelController.Current.currGridView.GetElement( _element ) as ElementTrainTicket;
		if( LevelController.Current.currGridView.model.trainModel.IsActive() ) {
			_trainHead = LevelController.Current.currGridView.GetElement( model ) as ElementTrainCarriage;
			_ticket.trainHead = _trainHead;
			_ticket.SetState( ElementTrainTicket.State.Flying );
		} else {
			_ticket.SetState( ElementTrainTicket.State.Eliminate );
		}
	}
	
	public override void Update(float deltaTime) {		
		if( !isDone ) {
			// The inactive-train branch leaves _trainHead null, so that case ends on the first
			// Update.
			if( _ticket == null || _trainHead == null || _ticket.IsDone() ) {
				Done();
			}
		}
	}
}
