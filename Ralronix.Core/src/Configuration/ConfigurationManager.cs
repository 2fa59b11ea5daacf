using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Xml;
using System.Threading;

namespace Ralronix.Core.Configuration
{
    /// <summary>
    /// Represents the base class to be used by classes based managed the configuration xml file.
    /// </summary>
    public abstract class ConfigurationManager : IDisposable
    {
        /// <summary>
        /// Called when the configuration changed.
        /// </summary>
        public virtual event EventHandler ConfigurationChanged;

        /// <summary>
        /// The <b>Configuration</b> object that represents the configuration file.
        /// </summary>
        protected System.Configuration.Configuration config = null;

        /// <summary>
        /// Watches the config directory for changes when a configuration has been opened.
        /// </summary>
        protected FileSystemWatcher configWatcher = null;

        /// <summary>
        /// Disposes the Configuration Manager.
        /// </summary>
        public void Dispose()
        {
            // Watcher is only created by Open, so a manager that was never opened has nothing to
            // release; the config object itself holds no handle and is left as is.
            if (configWatcher != null)
            {
                configWatcher.Changed -= new FileSystemEventHandler(config_Changed);

                configWatcher.Dispose();
            }
        }

        /// <summary>
        /// Opens the Exe configuration.
        /// </summary>
        public void OpenExeConfiguration()
        {
            // An empty name makes OpenFile fall through to the executable's own configuration
            // rather than a mapped file.
            Open(string.Empty);
        }

        /// <summary>
        /// Opens the configuration file.
        /// </summary>
        /// <param name="configFileName">Name of the configuration file.</param>
        public void Open(string configFileName)
        {
            // Open the configuration file
            config = OpenFile(configFileName);

            // Read FilePath from the loaded object, not from the argument, so the empty-name case
            // still yields a real file to watch.
            FileInfo configFile = new FileInfo(config.FilePath);

            // Reopening replaces the watcher; unhooking first stops the old one from raising
            // reloads for a file no longer in use.
            if (configWatcher != null)
            {
                configWatcher.Changed -= new FileSystemEventHandler(config_Changed);
                configWatcher.Dispose();
            }

            // Watch the configuration file for changes & auto-reload
            configWatcher = new FileSystemWatcher();
            configWatcher.Changed += new FileSystemEventHandler(config_Changed);
            // FileSystemWatcher watches a directory, so the file is narrowed down by Filter below
            // rather than by Path.
            configWatcher.Path = configFile.Directory.FullName;
            configWatcher.NotifyFilter = NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
            configWatcher.Filter = configFile.Name;
            // Enabled last so no event can fire before the watcher is fully configured.
            configWatcher.EnableRaisingEvents = true;

            // Derived classes load their sections here, after config is set, so GetSection can be
            // used inside this call.
            OnOpenConfiguration();
        }

        /// <summary>
        /// Refreshes the configuration file.
        /// </summary>
        public void Refresh()
        {
            if (config != null)
            {
                // Clearing drops the cached section objects so the reopen reads fresh values
                // instead of the sections already in memory.
                config.Sections.Clear();
                // If every retry fails, OpenFile hands back the current config, which has just
                // been cleared of its sections.
                config = OpenFile(config.FilePath);
            }
        }

        /// <summary>
        /// Saves the configuration file.
        /// </summary>
        public void Save()
        {
            Save(ConfigurationSaveMode.Full);
        }

        /// <summary>
        /// Saves the configuration file.
        /// </summary>
        /// <param name="mode">Save Mode (Full, Modified, Minimum).</param>
        public void Save(ConfigurationSaveMode mode)
        {
            // Nothing is written before Open has run; config and configWatcher are both null until
            // then.
            if (config == null)
            {
                return;
            }
            else
            {
                // Events are turned off around our own write so saving does not trigger a reload
                // that would read back the file mid-save.
                configWatcher.EnableRaisingEvents = false;
                // Derived classes copy their container values into the sections before the file is
                // written.
                OnSaveConfiguration();
                config.Save(mode);
                // If config.Save throws, this line is skipped and the watcher stays disabled until
                // the next Open.
                configWatcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Formats the Xml.
        /// </summary>
        public void FormatXml()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            writerSettings.NewLineOnAttributes = true;

            XmlDocument configDoc = new XmlDocument();
            // No resolver, so loading never fetches external DTDs or entities while the file is
            // rewritten.
            configDoc.XmlResolver = null;
            configDoc.Load(config.FilePath);

            // The document is fully loaded into memory before the same path is opened for writing,
            // which truncates it.
            using (XmlWriter xw = XmlWriter.Create(config.FilePath, writerSettings))
            {
                configDoc.Save(xw);
            }
        }

        /// <summary>
        /// Called when the configuration changed.
        /// </summary>
        protected virtual void OnConfigurationChanged()
        {
            // Reload before notifying, so listeners read the new file contents.
            Refresh();

            // Copy the delegate so a handler removed on another thread between the check and the
            // call cannot cause a null call.
            var listeners = ConfigurationChanged;
            if (listeners != null) 
            {
                listeners(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the configuration manager is opening the configuration file.
        /// </summary>
        protected abstract void OnOpenConfiguration();
        
        /// <summary>
        /// Called when the configuration manager is saving the configuration file.
        /// </summary>
        protected abstract void OnSaveConfiguration();

        /// <summary>
        /// Gets a section from the config file.
        /// </summary>
        /// <typeparam name="TSection">Section's data type name.</typeparam>
        /// <param name="sectionName">Name of the section.</param>
        protected TSection GetSection<TSection>(string sectionName) where TSection : ConfigurationSection, new()
        {
            // A section of another type under the same name also fails the cast and is replaced.
            TSection section = config.Sections[sectionName] as TSection;
            if (section == null)
            {
                section = new TSection();
    
                // Remove first because Add throws when the name is already registered.
                config.Sections.Remove(sectionName);
                config.Sections.Add(sectionName, section);
            }

            return section;
        }

        /// <summary>
        /// Occurs when the configuration file is changed.
        /// </summary>
        private void config_Changed(object sender, FileSystemEventArgs e)
        {
            // Runs on a watcher thread, so listeners are not called on the thread that opened the
            // configuration.
            OnConfigurationChanged();
        }

        /// <summary>
        /// Opens the configuration file.
        /// </summary>
        private System.Configuration.Configuration OpenFile(string configFileName)
        {
            // 100 tries of 100 ms gives about 10 seconds for another writer to release the file
            // before giving up.
            int numberOfTries = 100;
            int sleepTime = 100; // Milliseconds.

            System.Configuration.Configuration newConfig;

            if (String.IsNullOrEmpty(configFileName))
            {
                for (int i = 0; i < numberOfTries; i++)
                {
                    try
                    {
                        newConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    }
                    catch (ConfigurationErrorsException)
                    {
                        // The file may be locked or half written right after a change event, so a
                        // parse failure is retried after a pause.
                        Thread.Sleep(sleepTime);
                        continue;
                    }

                    return newConfig;
                }
            }
            else
            {
                ExeConfigurationFileMap configFileMap = new ExeConfigurationFileMap();
                configFileMap.ExeConfigFilename = configFileName;

                for (int i = 0; i < numberOfTries; i++)
                {
                    try
                    {
                        newConfig = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
                    }
                    catch (ConfigurationErrorsException)
                    {
                        Thread.Sleep(sleepTime);
                        continue;
                    }

                    return newConfig;
                }
            }

            // After all retries fail the previous configuration is returned; on the very first
            // open that is null.
            return config;
        }
    }
}
