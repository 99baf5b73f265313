/*
 * Health check TEST_GEN_CAN_ACCESS_URL: sends a GET to a web address the product needs, through
 * the default web proxy and with a short timeout, and passes on any HTTP answer below 400; fails,
 * naming the address's description and product, otherwise. The address, description, product and
 * the test's action on error are the builder's parameters, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net;

namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class TEST_GEN_CAN_ACCESS_URL_INFO : TestInfoBase
    {
        public const string NAME = "TEST_GEN_CAN_ACCESS_URL";

        /// <summary>
        /// Used for both Timeout (waiting for the response) and ReadWriteTimeout (stream reads).
        /// </summary>
        public const int TIMEOUT_MILLISECONDS = 5000;

        public static ITestId Id
        {
            get { return new TestId(NAME); }
        }

        public static int URL_NOT_REACHABLE = -120;

        public override void LoadTextDictionary()
        {
            // {0} is the description, {1} the product, {2} the address, {3} the reason.
            Texts = new Dictionary<int, string>
            {
                { 10, "Can a web address be reached?" },
                { 11, "Checks that a web address the product needs can be reached." },

                { URL_NOT_REACHABLE, "{0} for {1} is not available: [{2}] could not be reached.\n{3}\n\nPlease check the internet connection, proxy and firewall settings of this PC." },
            };
        }
    }

    [ExportTestId(TestName = TEST_GEN_CAN_ACCESS_URL_INFO.NAME)]
    [Export(typeof(ITestBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class Builder_CanAccessUrl : TestBuilder, IHas4Parameters
    {
        /// <summary>
        /// These stay null until AddParameters; Clone takes a null _actionOnError to mean no
        /// parameters were given.
        /// </summary>
        string _url;
        string _friendlyDescription;
        string _product;
        string _actionOnError;

        [ImportingConstructor]
        public Builder_CanAccessUrl(IGenHealthCheckModel model)
            : base(model, new TEST_GEN_CAN_ACCESS_URL_INFO())
        {
            Test.CurrentTestRun.ExecuteTestHandler += this.CanAccessUrl;
        }

        /// <summary>
        /// The address, its description, the product and the name of an ActionOnError value.
        /// </summary>
        public void AddParameters(string url, string friendlyDescription, string product, string actionOnError)
        {
            // The fields are set before the parse, so if Enum.Parse throws (a name not in
            // ActionOnError, or null) they stay set while Test.ActionOnError keeps its old value.
            _url = url;
            _friendlyDescription = friendlyDescription;
            _product = product;
            _actionOnError = actionOnError;
            Test.ActionOnError = (ActionOnError)Enum.Parse(typeof(ActionOnError), actionOnError);
        }

        public override ITestBuilder Clone()
        {
            var clone = new Builder_CanAccessUrl(Model);
            // A builder never given parameters clones to one whose address is null as well.
            if (_actionOnError != null)
            {
                clone.AddParameters(_url, _friendlyDescription, _product, _actionOnError);
            }
            return clone;
        }

        public void CanAccessUrl(object sender, ExecuteTestEventArgs e)
        {
            SafeTestActionWithoutRegistry("CanAccessUrl", e, helper =>
            {
                helper.SetInProgress();
                // The target is traced before any network call, so a failure still shows what was
                // tried.
                helper.TraceMessage("{0} for {1}: [{2}]", _friendlyDescription, _product, _url);

                string reason = null;
                // A null address makes Create throw, and a scheme other than http or https fails
                // the cast; both end in RunSafely as Fail with code -1.
                var request = (HttpWebRequest)WebRequest.Create(_url);
                request.Timeout = TEST_GEN_CAN_ACCESS_URL_INFO.TIMEOUT_MILLISECONDS;
                request.ReadWriteTimeout = TEST_GEN_CAN_ACCESS_URL_INFO.TIMEOUT_MILLISECONDS;
                try
                {
                    // For error statuses HttpWebRequest throws WebException carrying the response
                    // instead of returning it, and redirects are followed by default, so this path
                    // mostly sees success codes.
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        helper.TraceMessage("HTTP status {0} {1}", (int)response.StatusCode, response.StatusDescription);
                        // Any status below 400, such as 200 or 204, leaves reason null and passes.
                        if ((int)response.StatusCode >= 400)
                        {
                            reason = string.Format("HTTP status {0} {1}", (int)response.StatusCode, response.StatusDescription);
                        }
                    }
                }
                catch (WebException ex)
                {
                    // A protocol error brings a response, for example "HTTP status 404 Not Found";
                    // a timeout, name lookup failure or refused connection brings none, so the
                    // exception's message becomes the reason.
                    var response = ex.Response as HttpWebResponse;
                    reason = response == null ? ex.Message : string.Format("HTTP status {0} {1}", (int)response.StatusCode, response.StatusDescription);
                    if (ex.Response != null)
                    {
                        // Releases the connection the error response holds.
                        ex.Response.Dispose();
                    }
                }

                if (reason == null)
                {
                    helper.SetFinalStatusOK();
                }
                else
                {
                    int code = TEST_GEN_CAN_ACCESS_URL_INFO.URL_NOT_REACHABLE;
                    // Only WebException sets a reason here; any other exception goes on to
                    // RunSafely.
                    helper.SetFinalStatusFailed(code, helper.TraceMessage(InfoClass.Texts[code], _friendlyDescription, _product, _url, reason));
                }
            }, Model.IsInUIMode);
        }
    }
}
