/*
 * Base class for one action in a tutorial step. Start marks the action as started and then runs
 * OnStart. Subclasses override the empty hooks (OnStart, OnUpdate, OnExit, OnSave, Cancel,
 * ProcessCommand, OnMenuOpen), and CompleteAction tells the owner through OnActionComplete.
 */
using UnityEngine;

namespace Tutorial
{
    public class TutorialAction
    {
        private bool	 m_hasStarted;
        /// <summary>
        /// Defaults to true, and subclasses can clear it; it is read back through
        /// ProcessHUDDisable.
        /// </summary>
        protected bool	 m_processHUDDisable = true;
        public System.Action OnActionComplete;

        public TutorialAction()
        {
        }

        public bool HasStarted
        {
            get { return m_hasStarted; }
        }

        public virtual void ProcessCommand(Command cmd)
        {
            // No command processing by default.
        }
        
        public virtual void OnMenuOpen(EntityMenu menu)
        {
            // No OnMenuOpen by default.
        }

        public bool ProcessHUDDisable
        {
            get { return m_processHUDDisable; }
        }

        public void Start()
        { 
            // Set before OnStart runs, so an override that checks HasStarted already sees true.
            m_hasStarted = true;
            OnStart();
        }
        
        public virtual void OnStart()
        {
            // Empty by default
        }
        
        public virtual void OnUpdate()
        { 
            // Empty by default 
        }
        
        public virtual void OnExit()
        { 
            // Empty by default 
        }
        
        public virtual void OnSave()
        { 
            // Empty by default 
        }

        public virtual void Cancel()
        {
            // Empty by default
        }
      
        public void CompleteAction()
        {
            // With no subscriber, completing the action does nothing.
            if (OnActionComplete != null)
            {
                OnActionComplete();
            }
        }
    }
}
