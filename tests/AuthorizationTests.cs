/*
 * Drives the DRM activation workflow step by step and records each state that the engine reports
 * through a native callback, then checks the resulting activation list. One test authorizes with
 * an account and then deauthorizes the computer. The other confirms anonymous activation, steps
 * back once and confirms again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DE.Model;
using DE.Model.Activation;
using DE.Model.Utils;
using DE.Model.VO;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    [Collection("engine")]
    public class AuthorizationTests
    {
        /// <summary>
        /// Declared Cdecl so that it can be passed to the workflow as a native function pointer
        /// that reports each state change.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StateCallBack(ACTIVATION_STATE state, IntPtr handle, IntPtr param1, IntPtr param2);

        /// <summary>
        /// The fixture parameter is taken only so that xUnit creates the shared engine fixture
        /// before these tests run.
        /// </summary>
        public AuthorizationTests(Engine engine)
        {
            // The fixture sets up the stand-ins that the model needs.
        }

        [Fact]
        public void AuthorizedAccountIsListedUntilTheComputerIsDeauthorized()
        {
            // The steps ActivationWorkflow takes for an on-demand activation, without its dialog.
            DRMDataProxy drm = MainDataProxy.Instance.DRMDataProxy;
            List<ACTIVATION_STATE> states = new List<ACTIVATION_STATE>();
            StateCallBack callback = (state, handle, p1, p2) => states.Add(state);
            IntPtr workflow = drm.CreateActivationWorkflow(callback);
            drm.StartActivationWorkflow(workflow, ACTIVATION_WORKFLOWS.AW_ON_DEMAND);
            UserAuth auth = new UserAuth { username = "reader@example.org", password = "secret", authprovider = "AccountID" };
            // The credentials struct is copied into unmanaged memory only for the length of this
            // update call and is freed right after it.
            IntPtr param1 = Marshal.AllocHGlobal(Marshal.SizeOf(auth));
            Marshal.StructureToPtr(auth, param1, false);
            drm.UpdateActivationWorkflow(workflow, ACTIVATION_USER_ACTION.AUA_NEXT, param1, IntPtr.Zero);
            Marshal.FreeHGlobal(param1);
            drm.UpdateActivationWorkflow(workflow, ACTIVATION_USER_ACTION.AUA_NEXT, IntPtr.Zero, IntPtr.Zero);
            drm.ReleaseActivationWorkflow(workflow);
            // Keeps the callback delegate from being collected while native code may still hold
            // its pointer, up to the release above.
            GC.KeepAlive(callback);

            // Entering credentials moves from the password state to success, and the second Next
            // ends the workflow.
            Assert.Equal(new[] { ACTIVATION_STATE.AS_USER_PASSWORD, ACTIVATION_STATE.AS_SHOW_SUCCESS, ACTIVATION_STATE.AS_DONE }, states.ToArray());
            ActivationVO account = Assert.Single(drm.ActivationList);
            Assert.Equal("reader@example.org", account.UserName);
            Assert.Equal("AccountID", account.Method);

            drm.Deactive();

            Assert.Empty(drm.ActivationList);
        }

        [Fact]
        public void AnonymousAuthorizationIsListedWithoutAName()
        {
            // The steps ActivationWorkflow takes for Next with no account ticked, Go Back, and again.
            DRMDataProxy drm = MainDataProxy.Instance.DRMDataProxy;
            List<ACTIVATION_STATE> states = new List<ACTIVATION_STATE>();
            StateCallBack callback = (state, handle, p1, p2) => states.Add(state);
            IntPtr workflow = drm.CreateActivationWorkflow(callback);
            drm.StartActivationWorkflow(workflow, ACTIVATION_WORKFLOWS.AW_ON_DEMAND);
            foreach (ACTIVATION_USER_ACTION action in new[] { ACTIVATION_USER_ACTION.AUA_USER_ANON_CONFIMATION, ACTIVATION_USER_ACTION.AUA_GO_BACK,
                ACTIVATION_USER_ACTION.AUA_USER_ANON_CONFIMATION, ACTIVATION_USER_ACTION.AUA_NEXT, ACTIVATION_USER_ACTION.AUA_NEXT })
                drm.UpdateActivationWorkflow(workflow, action, IntPtr.Zero, IntPtr.Zero);
            drm.ReleaseActivationWorkflow(workflow);
            GC.KeepAlive(callback);

            // Go Back returns from the anonymous confirmation to the password state, so the
            // confirmation appears twice before success.
            Assert.Equal(new[] { ACTIVATION_STATE.AS_USER_PASSWORD, ACTIVATION_STATE.AS_ANON_ACTIVATE_CONFIRMATION, ACTIVATION_STATE.AS_USER_PASSWORD,
                ACTIVATION_STATE.AS_ANON_ACTIVATE_CONFIRMATION, ACTIVATION_STATE.AS_SHOW_SUCCESS, ACTIVATION_STATE.AS_DONE }, states.ToArray());
            Assert.Null(Assert.Single(drm.ActivationList).UserName);
            // An anonymous activation has no user name but still has a user ID.
            Assert.NotNull(ActivationManager.Instance.getAnonymousActivation().UserID);

            // Deauthorizing here leaves no activation behind for the next test in the collection.
            drm.Deactive();
        }
    }
}
