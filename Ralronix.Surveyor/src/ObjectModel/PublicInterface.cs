using System;

namespace Ralronix.Surveyor.ObjectModel {

    /// <summary>
    /// The object a Surveyor server publishes at tcp://host:port/SurveyorPublicInterface.
    /// </summary>
    public abstract class PublicInterface : MarshalByRefObject {

        public abstract bool Connected {
            get;
        }

        /// <summary>
        /// Returns the server's environment.
        /// </summary>
        public abstract Environment Connect(String key);
    }
}
