/*
 * Hands out up to a set number of reusable objects made by a factory that the caller supplies.
 * GetObject takes an idle object from a stack if there is one. Otherwise it creates a new one
 * while under the limit, and at the limit it waits on the stack's monitor and tries again.
 * ReleaseObject pushes an object back and wakes one waiter. Each created object gets a Pool
 * back-reference so its holder knows where to return it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;

namespace RenlaRa.Common
{
    public class ObjectPool 
    {

        Stack<IPooledObject> pool = new Stack<IPooledObject>();
        int poolSize;
        /// <summary>
        /// Counts the objects created so far; subtracting the idle count gives the number in use,
        /// which the log lines print.
        /// </summary>
        int numberOfPooledObjectsCreated;

        CreateObjectDelegate<IPooledObject> FPCreateObject;

        string poolName = string.Empty;
        /// <summary>
        /// With this constructor the pool is named "UnKnown" and its limit is 10.
        /// </summary>
        public ObjectPool(CreateObjectDelegate<IPooledObject> FPCreateObject)
            : this("UnKnown", FPCreateObject, 10)
        {

        }

        public ObjectPool(string poolName,  CreateObjectDelegate<IPooledObject> FPCreateObject)
            : this(poolName, FPCreateObject, 10)
        {

        }

        public ObjectPool(string poolName, CreateObjectDelegate<IPooledObject> FPCreateObject, int poolSize)
        {
            this.FPCreateObject = FPCreateObject;
            this.poolSize = poolSize;
            this.poolName = poolName;
        }

        public IPooledObject GetObject()
        {
            IPooledObject pooledObject;

            while (true)
            {
                lock (pool)
                {
                    if (pool.Count > 0)
                    {
                        Console.WriteLine("[{0}] PooledObject Poped  (Opened Objects [{1}])", poolName, numberOfPooledObjectsCreated - pool.Count);
                        pooledObject = pool.Pop();
                    }
                    else
                    {
                        if (numberOfPooledObjectsCreated < poolSize)
                        {
                            // The factory runs inside the lock, so other callers block until it
                            // returns. A null result goes back to the caller as it is and does not
                            // count toward the limit.
                            pooledObject = FPCreateObject();
                            if (pooledObject != null)
                            {
                                numberOfPooledObjectsCreated++;
                                pooledObject.Pool = this;
                            }
                            Console.WriteLine("[{0}] PooledObject Created  (Opened Objects [{1}])", poolName, numberOfPooledObjectsCreated - pool.Count);
                        }
                        else
                        {
                            Console.WriteLine("[{0}] Waiting for PooledObject", poolName);
                            // Wait releases the lock until a Pulse arrives or one second passes,
                            // and then the loop checks again. With a limit of 2 and both objects
                            // out, a third caller loops here until one is released.
                            Monitor.Wait(pool, 1000);
                            continue;

                        }
                    }
                    return pooledObject;

                }
            }

        }
        public void ReleaseObject(IPooledObject pooledObject)
        {
            lock (pool)
            {
                pool.Push(pooledObject);
                Monitor.Pulse(pool);
                Console.WriteLine("[{0}] PooledObject Pushed  (Opened Objects [{1}])", poolName, numberOfPooledObjectsCreated - pool.Count);
            }
        }
    }

    public delegate CreatedObject CreateObjectDelegate<CreatedObject>();

    public interface IPooledObject
	{
		ObjectPool Pool
		{
			get;
			set;
		}

	}
    }
