/*
 * Lets any thread queue work for the main thread: Add enqueues under a lock, and Process, called
 * each frame from GameManager.OnUpdate, runs every queued action while holding that lock.
 */
using System.Collections;
using System.Collections.Generic;


public class MainThreadActionQueue {
    public static void Add(System.Action action) {
        lock (sActionQueue) {
            sActionQueue.Enqueue(action);
        }
    }

    public static void Process() {
        lock (sActionQueue) {
            while (sActionQueue.Count > 0) {
                var action = sActionQueue.Dequeue();
                action();
            }
        }
    }

    private static Queue<System.Action> sActionQueue = new Queue<System.Action>();
}
