/*
 * Subjects add and remove observers and notify them, and each observer receives the sender and the
 * ObservedEvent.
 */
using System;

namespace MinoLix
{
	public interface IObserved
	{
		void AddObserver( IObserver observer );
		void RemoveObserver( IObserver observer );
		void Notify(ObservedEvent e);
	}
	
	public interface IObserver
	{
		void OnNotify( object sender, ObservedEvent e );
	}
}
