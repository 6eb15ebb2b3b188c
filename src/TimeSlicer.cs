/*
 * Spaces callers apart in time using ticket numbers and a queue. WaitForTicket queues a ticket,
 * then polls every MaxTimeDelta until CanGoThrough lets it pass, and LeaveQueue then restamps the
 * time of the last pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class TimeSlicer {
    private Queue<int> TicketHolders = new Queue<int>();
    private DateTime lastTimeTicketGiven;
    private int nextTicketId;

    public int TakeTicket() {
        return nextTicketId++;
    }

    public void AdvanceTicket() {
        if (TicketHolders.Count > 0) {
            TicketHolders.Dequeue();
        }
    }

    public bool IsInQueue(int ticketId) {
        return TicketHolders.Contains(ticketId);
    }

    public bool CanGoThrough(int ticketId, float timeBetweenTickets) {
        // A ticket passes once the gap since the last join or leave exceeds timeBetweenTickets,
        // and either it is not queued or it is the only entry, which is then dequeued.
        bool slotIsReady = DateTime.Now.Subtract(lastTimeTicketGiven).TotalSeconds > timeBetweenTickets;
        bool isInQueue = IsInQueue(ticketId);
        if (slotIsReady && isInQueue && TicketHolders.Count == 1) {
            AdvanceTicket();
            return true;
        }

        return slotIsReady && !isInQueue;
    }

    public void JoinQueue(int ticketId) {
        AdvanceTicket(); // move the queue up by one regardless. 
        lastTimeTicketGiven = DateTime.Now;
        TicketHolders.Enqueue(ticketId);
    }

    public void LeaveQueue() {
        lastTimeTicketGiven = DateTime.Now;
    }

    public IEnumerator WaitForTicket(int ticketId) {
        JoinQueue(ticketId);
        while (!CanGoThrough(ticketId, TimeHelper.MaxTimeDelta)) {
            yield return new WaitForSeconds(TimeHelper.MaxTimeDelta);
        }

        LeaveQueue();
    }
}
