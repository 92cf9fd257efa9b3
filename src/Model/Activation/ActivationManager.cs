/*
 * Answers questions about the DRM activations held in the data proxy and starts the activation,
 * upgrade, info and deactivation workflows. A single lazily created instance takes the
 * DRMDataProxy from MainDataProxy.Instance once. After that, each query reads ActivationList
 * afresh and scans it, and a null list is handled like an empty one. Each workflow method builds a
 * new ActivationWorkflow with a matching ACT_TYPE and stores it as the current one, replacing any
 * earlier one. The book-opening method only builds its workflow and returns it for the caller to
 * start.
 */
using System;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;

using DE.Model.VO;

namespace DE.Model.Activation
{
    public class ActivationManager
    {
        private static ActivationManager _instance = null;
        private ActivationWorkflow CurrentActivationWorkflow = null;
        /// <summary>
        /// Read from MainDataProxy.Instance in the constructor, so MainDataProxy must be usable
        /// before the first access to Instance.
        /// </summary>
        private DRMDataProxy DRMDataProxy = null;

        private ActivationManager()
        {
            this.DRMDataProxy = MainDataProxy.Instance.DRMDataProxy;
        }

        public static ActivationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActivationManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns the UserName of the first activation whose UserID equals userID by string
        /// equality. It returns null when the list is null, empty or has no match. A null userID
        /// matches an activation whose UserID is also null.
        /// </summary>
        public string findUserName(string userID)
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;

            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO act in activationList)
                {
                    if (act.UserID == userID)
                    {
                        return act.UserName;
                    }
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the first anonymous activation in list order, or null when there is none.
        /// </summary>
        public ActivationVO getAnonymousActivation()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;

            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO act in activationList)
                {
                    if (act.IsAnonymous)
                    {
                        return act;
                    }
                }
                return null;
            }
            else
                return null;
        }

        public bool HasAnonymousActivations()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;

            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO act in activationList)
                {
                    if (act.IsAnonymous)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True as soon as one activation is not anonymous, and false for a null, empty or
        /// all-anonymous list. CreateOpenDRMBookActivationWorkflow uses it to choose its workflow
        /// type.
        /// </summary>
        public bool HasIDActivations()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;

            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO act in activationList)
                {
                    if (!act.IsAnonymous)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True when there is no activation at all or when any activation is anonymous. False only
        /// for a non-empty list with no anonymous entry. For example, one ID activation plus one
        /// anonymous activation gives true, while two ID activations give false.
        /// </summary>
        public bool IsNeedActivate()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;

            if (activationList != null && activationList.Count > 0)
            {
                foreach (ActivationVO act in activationList)
                {
                    if (act.IsAnonymous)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool HasActivations()
        {
            ObservableCollection<ActivationVO> activationList = this.DRMDataProxy.ActivationList;

            if (activationList != null && activationList.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each starter overwrites CurrentActivationWorkflow with a new workflow and starts it at
        /// once.
        /// </summary>
        public void ShowActivationInfo()
        {
            CurrentActivationWorkflow = new ActivationWorkflow(this.DRMDataProxy, ACT_TYPE.SHOW_ACTIVATION_INFO);
            CurrentActivationWorkflow.StartShowActivationInfoWorkflow();
        }

        public void ActivateOnDemand()
        {
            CurrentActivationWorkflow = new ActivationWorkflow(this.DRMDataProxy, ACT_TYPE.ON_DEMAND_ACTIVATE);
            CurrentActivationWorkflow.StartActivationWorkflow();
        }

        public void UpgradeAnonymousOnDemand()
        {
            CurrentActivationWorkflow = new ActivationWorkflow(this.DRMDataProxy, ACT_TYPE.ON_DEMAND_UPGRADE);
            CurrentActivationWorkflow.StartActivationWorkflow();
        }

        /// <summary>
        /// Picks OPEN_BOOK_NOT_ACTIVATED when no ID activation exists or forceActivate is set, and
        /// OPEN_BOOK_ACTIVATED otherwise. With two ID activations and forceActivate false, the
        /// result is OPEN_BOOK_ACTIVATED. Unlike the other methods it does not start the workflow,
        /// and the caller gets it back to start.
        /// </summary>
        public ActivationWorkflow CreateOpenDRMBookActivationWorkflow(BookRecordVO book, string userID, Boolean forceActivate)
        {
            if (!HasIDActivations() || forceActivate)
            {
                CurrentActivationWorkflow = new ActivationWorkflow(this.DRMDataProxy, ACT_TYPE.OPEN_BOOK_NOT_ACTIVATED, book, userID);
            }
            else
            {
                CurrentActivationWorkflow = new ActivationWorkflow(this.DRMDataProxy, ACT_TYPE.OPEN_BOOK_ACTIVATED, book, userID);
            }

            return CurrentActivationWorkflow;
        }

        public void Deactivate()
        {
            CurrentActivationWorkflow = new ActivationWorkflow(this.DRMDataProxy, ACT_TYPE.DEACTIVATION);
            CurrentActivationWorkflow.StartDeactivateWorkflow();
        }
    }
}
