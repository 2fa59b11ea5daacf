/*
 * Keeps a list of resource names in step with each broadcast list and reports the differences
 * through two events. BroadCastResources drops held names that are absent from the broadcast, then
 * appends broadcast names not yet held. It raises ResourceMissingEvent before
 * ResourceAvailableEvent, and raises each one only when its list is non-empty. The two Raise
 * methods are public, so they can also be called directly.
 */
using System;
using System.Collections.Generic;

namespace MiraTro
{
    //-- Define some delegates
    public delegate void ResourceChnagedMessage(Object sender, List<String> resourceList);

    public class ResourceCollection
    {
        /// <summary>
        /// Names currently held; BroadCastResources never adds a name that is already present.
        /// </summary>
        private List<String> resourceList;

        public ResourceCollection()
        {
            resourceList = new List<string>();
        }

        public int Count
        {
            get { return this.resourceList.Count; }
        }
        public void BroadCastResources(List<String> broadcastList)
        {
            try
            {
                // setup the resource lists
                List<String> removeList = new List<string>();
                List<String> addList = new List<string>();

                // add all the resources currently in the resource list which not in the broad cast
                // list to the remove list
                foreach (String broadcastWidget in resourceList)
                {
                    // Example: if the held list is {A,B} and the broadcast is {B,C}, then A goes
                    // to the remove list, C goes to the add list, and the held list ends as {B,C}.
                    if (!broadcastList.Contains(broadcastWidget) == true)
                    {
                        removeList.Add(broadcastWidget);
                    }
                }
                // Removal runs in its own loop because changing resourceList inside the foreach
                // above would break that enumeration.
                foreach (String missingWidget in removeList)
                {
                    resourceList.Remove(missingWidget);
                }
                foreach (String broadcastWidget in broadcastList)
                {
                    // Each new name enters resourceList at once, so a name repeated in the
                    // broadcast is added and reported only once.
                    if (!resourceList.Contains(broadcastWidget) == true)
                    {
                        addList.Add(broadcastWidget);
                        resourceList.Add(broadcastWidget);
                    }
                }

                if (removeList.Count > 0)
                {
                    RaiseResourceMissingEvent(removeList);
                }

                if (addList.Count > 0)
                {
                    this.RaiseResourceAvailbale(addList);
                }
            }
            catch (Exception)
            {
            }
        }
        public void RaiseResourceMissingEvent(List<String> missingResources)
        {
            // With no subscribers the event is null, and nothing is raised.
            if (this.ResourceMissingEvent != null)
            {
                ResourceMissingEvent(this, missingResources);
            }
        }
        public void RaiseResourceAvailbale(List<String> availableResources)
        {
            if (this.ResourceAvailableEvent != null)
            {
                this.ResourceAvailableEvent(this, availableResources);
            }
        }
        //-- Define the events
        public event ResourceChnagedMessage ResourceMissingEvent;
        public event ResourceChnagedMessage ResourceAvailableEvent;
    }

}
