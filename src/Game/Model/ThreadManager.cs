/*
 * Runs queued Action callbacks one at a time on a single background thread owned by a GameObject
 * kept across scene loads. AddCallback and AddCallbacks enqueue under m_sync, and Run either
 * starts the thread on first use or wakes it through m_autoResetEvent. The worker takes one
 * callback per pass and runs it while holding the lock, then waits on the event when the queue is
 * empty or the app is paused. Pausing the app stops callbacks from being taken and resuming
 * signals the event; quitting sets m_finishedThread and aborts the thread.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using Game.Common;

namespace Game.Model
{
    public class ThreadManager : MyMonoBehaviour
    {
        Thread m_thread = null;

        object m_sync = new object();
        Queue<Action> m_queue = new Queue<Action>();
        /// <summary>
        /// One Set releases one WaitOne. A Set with no thread waiting stays signaled, so a wake-up
        /// sent before the worker starts waiting is not lost.
        /// </summary>
        AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set only by Finished, before the abort, so the outer catch in ThreadWork treats the
        /// abort as expected.
        /// </summary>
        bool m_finishedThread = false;

        /// <summary>
        /// Written on the main thread by OnApplicationPause and read by the worker inside the lock.
        /// </summary>
        bool m_isPause = false;

        static ThreadManager s_threadManager = null;
        /// <summary>
        /// Stays null until Run starts the thread; the worker stops when it is null, and Finished
        /// does nothing while it is null.
        /// </summary>
        ThreadManager m_threadManager = null;

        public static ThreadManager Create()
        {
            // Reuses the existing component, so repeated calls share one queue and one thread.
            if (s_threadManager == null)
            {
                GameObject obj = new GameObject("ThreadManager");
                DontDestroyOnLoad(obj);
                s_threadManager = obj.AddComponent<ThreadManager>();
            }
            return s_threadManager;
        }

        void OnApplicationQuit()
        {
            // NOTE: 別スレッドを終了させないとスレッドが残り続け実機を熱くさせ閉じるまでCPUを使い続けた
            Finished();
        }

        void OnApplicationPause(bool isPause)
        {
            // Suspend does nothing; pausing works only through this flag, which keeps the worker
            // from taking more callbacks.
            m_isPause = isPause;

            if (isPause)
            {
                Suspend();
            }
            else
            {
                Resume();
            }
        }

        void Suspend()
        {
        }

        void Resume()
        {
            m_autoResetEvent.Set();
        }

        void Finished()
        {
            // Acts only once, and only if a thread was started.
            if (m_threadManager != null && m_finishedThread == false && m_thread != null)
            {
                m_finishedThread = true;
                m_thread.Abort();
                m_thread = null;
            }
        }

        public void AddCallback(Action callback)
        {
            // Null callbacks are accepted here and skipped by the worker.
            lock (m_sync)
            {
                m_queue.Enqueue(callback);
            }

            Run();
        }

        public void AddCallbacks(List<Action> callbacks)
        {
            lock (m_sync)
            {
                foreach (Action callback in callbacks)
                {
                    m_queue.Enqueue(callback);
                }
            }

            Run();
        }

        void Run()
        {
            // Once the thread exists, new work only needs a signal to wake it.
            if (m_thread != null)
            {
                Resume();
                return;
            }

            lock (m_sync)
            {
                m_threadManager = this;
            }

            m_thread = new Thread(ThreadWork);
            m_thread.Start();
        }

        void ThreadWork()
        {
            try
            {
                while (true)
                {
                    bool isEmptyQueue = false;
                    bool isPause = false;

                    lock (m_sync)
                    {
                        // While paused, nothing is taken from the queue.
                        isPause = m_threadManager != null && m_isPause;

                        if (isPause == false && m_threadManager != null && m_queue.Count > 0)
                        {
                            Action callback = m_queue.Dequeue();

                            if (callback != null)
                            {
                                try
                                {
                                    // The callback runs while the lock is held, so other threads
                                    // calling AddCallback block until it returns; a callback that
                                    // enqueues on the worker thread re-enters the same lock.
                                    callback();
                                }
                                catch (Exception callbackEx)
                                {
                                    // An abort is passed on to the outer catch instead of being
                                    // logged.
                                    if (callbackEx is ThreadAbortException)
                                    {
                                        throw;
                                    }
                                    Debug.LogException(callbackEx);
                                    // The later steps of the failed chain are dropped; the
                                    // worker goes on with what is queued next.
                                    m_queue.Clear();
                                }
                            }
                        }

                        // Read inside the lock so it reflects the queue right after this pass.
                        isEmptyQueue = m_queue.Count <= 0;
                    }

                    if (isPause)
                    {
                        // Paused, the worker blocks until Resume or Run sets the event.
                        m_autoResetEvent.WaitOne();
                    }

                    if (isEmptyQueue)
                    {
                        // With an empty queue, the worker blocks until new work or a resume
                        // signals it.
                        m_autoResetEvent.WaitOne();
                    }

                    if (m_threadManager == null || m_finishedThread)
                    {
                        break;
                    }

                    // Yields briefly between passes while work remains.
                    Thread.Sleep(1);
                }
            }
            catch (Exception ex)
            {
                // quit for dirty reason
                if (!m_finishedThread)
                {
                    throw ex;
                }
            }
        }
    }

}
