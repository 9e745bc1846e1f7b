using System;
using System.Collections.Generic;

namespace ParticleSystem
{
    // Class that will allocate a number of objects of type T initially
    // and will allow the user to take an object and mark it as active and 
    // releas it when no longer required so that it can be re used.
    public class CachedInstanceManager<T> where T : ICachedInstance, new()
    {
        /// <summary>
        /// The array holds active and free instances alike and is replaced on each doubling, so
        /// re-read it after Get rather than keeping an old reference.
        /// </summary>
        public T[] InstanceArray
        {
            get { return mInstanceArray; }
        }

        public int ReallocationCount
        {
            get { return mReallocationCount; }
        }

        public int FreeInstances
        {
            get { return mFreeInstances.Count; }
        }

        public int ActiveCount
        {
            get { return mActiveCount; }
        }

        // Storage for the free instances
        Queue<T> mFreeInstances = null;

        // Storage for the active instances
        T[] mInstanceArray = null;

        // Count of how many times that the cache has been doubled
        // this can be useful in performance analysis to work out if
        // the initial cache size is too small or too large.
        int mReallocationCount = 0;

        // Count of how many active instances there are
        int mActiveCount = 0;

        /// <summary>
        /// initialInstances must be at least 1. Doubling 0 stays 0, and Get's Dequeue then throws
        /// on the empty queue.
        /// </summary>
        public CachedInstanceManager(int initialInstances)
        {
            mFreeInstances = new Queue<T>(initialInstances);

            mInstanceArray = new T[initialInstances];

            for (int instanceIndex = 0; instanceIndex < initialInstances; instanceIndex++)
            {
                mInstanceArray[instanceIndex] = new T();
                Free(mInstanceArray[instanceIndex]);
            }

            // Free lowered the count once per instance, down to -initialInstances, so it is set
            // back to 0 here.
            mActiveCount = 0;
        }

        // This method will take a free instance, mark it as active and return it for use.
        public T Get()
        {
            if (mFreeInstances.Count == 0)
            {
                // If there are no free instances then reallocate the cache
                ReAllocate();
            }

            T instance = mFreeInstances.Dequeue();

            instance.Active = true;
            // Reset runs on every Get, so set per-use fields after Get, not before.
            instance.Reset();
            mActiveCount++;

            return instance;
        }

        // This method will take an active instance and release it and make it
        // a free instance to be reused later
        public void Free(T releasedInstance)
        {
            // Free each instance once per Get. A second Free queues it twice, and Get can then
            // hand out the same object twice while it is in use.
            releasedInstance.Active = false;
            mFreeInstances.Enqueue(releasedInstance);
            mActiveCount--;
        }

        // This method frees all currently active instances
        public void FreeAll()
        {
            foreach (T instance in InstanceArray)
            {
                if (instance.Active)
                {
                    Free(instance);
                }
            }
        }

        // Return a list of all the currently active instances
        public List<T> ActiveList
        {
            get
            {
                // Builds a new list on every call, in array order, holding only instances whose
                // Active is true.
                List<T> activeList = new List<T>();

                foreach (T instance in InstanceArray)
                {
                    if (instance.Active)
                    {
                        activeList.Add(instance);
                    }
                }

                return activeList;
            }
        }

        // This method doubles the size of the allocated instances
        private void ReAllocate()
        {
            int oldInstances = mInstanceArray.Length;
            // E.g. 8 becomes 16: the first 8 are copied over and 8 new ones go on the free queue.
            int numInstances = oldInstances * 2;

            T[] oldArray = mInstanceArray;
            mInstanceArray = new T[numInstances];

            System.Array.Copy(oldArray, mInstanceArray, oldInstances);

            for (int instanceIndex = oldInstances; instanceIndex < numInstances; instanceIndex++)
            {
                mInstanceArray[instanceIndex] = new T();
                Free(mInstanceArray[instanceIndex]);
                // Cancels the decrement inside Free, so adding new free instances leaves
                // mActiveCount unchanged.
                mActiveCount++;
            }

            mReallocationCount++;
        }

    }
}
