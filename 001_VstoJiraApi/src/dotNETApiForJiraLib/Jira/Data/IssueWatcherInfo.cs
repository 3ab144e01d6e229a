using System;
using System.Collections.Generic;

namespace dotNETApiForJiraLib.Jira.Data
{
    /// <summary>
    /// Clase para gestionar el control de seguimiento de un atributo Issue.
    /// </summary>
    public class IssueWatcherInfo
    {
        /// <summary>
        /// Controla si el usuario autenticado es un seguidor de este issue.
        /// </summary>
        public bool IsWatching { get; internal set; }
        /// <summary>
        /// Controla el número de seguidores que tiene este issue.
        /// </summary>
        public int WatchCount { get; internal set; }
        /// <summary>
        /// Gestiona la lista de usuario seguidores de este issue.
        /// </summary>
        public IEnumerable<User> Watchers
        {
            // Returns the live list, so watchers added later also appear in an enumeration already
            // handed out.
            get { return this._Watchers; }
        }

        private readonly List<User> _Watchers;

        /// <summary>
        /// Constructor por defecto.
        /// Inicializa a sus valores por defecto todas las propiedades.
        /// </summary>
        internal IssueWatcherInfo()
        {
            this._Watchers = new List<User>();
            this.IsWatching = false;
            this.WatchCount = 0;
        }

        /// <summary>
        /// A null watcher throws. Duplicates are detected by List.Contains, which uses User's
        /// Equals, and are silently ignored.
        /// </summary>
        internal void AddWatcher(User watcher)
        {
            if(watcher == null)
            {
                throw new ArgumentNullException(nameof(watcher));
            }
            if (!this._Watchers.Contains(watcher))
            {
                this._Watchers.Add(watcher);
            }
        }
    }

}
