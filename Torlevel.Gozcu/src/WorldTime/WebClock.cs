/*
 * Client proxy for a SOAP web service with two operations, one returning the time for a given time
 * zone and one returning a list of time zones, both as strings. Each operation has a blocking form
 * built on Invoke and a Begin/End pair for asynchronous use. The IAsyncResult returned by Begin
 * must be handed to the matching End call to obtain the string.
 */
namespace Torlevel.Gozcu.WorldTime {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these members, and the "code" designer
    /// category keeps the class out of the visual designer.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WebClockSoap", Namespace="http://www.worldtime-clock.com/webservices")]
    public class WebClock : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Every new instance targets the service endpoint; callers may change Url before making a
        /// call.
        /// </summary>
        public WebClock() {
            this.Url = "http://www.worldtime-clock.com/webclock/webclock.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.worldtime-clock.com/webservices/GetTime", RequestNamespace="http://www.worldtime-clock.com/webservices", ResponseNamespace="http://www.worldtime-clock.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTime(string timeZone) {
            // Invoke returns the response values in order, so the single return value sits at
            // index 0 and is cast to string.
            object[] results = this.Invoke("GetTime", new object[] {
                        timeZone});
            return ((string)(results[0]));
        }

        public System.IAsyncResult BeginGetTime(string timeZone, System.AsyncCallback callback, object asyncState) {
            // Returns immediately; the callback, if given, runs when the response arrives, and
            // EndGetTime then yields the string.
            return this.BeginInvoke("GetTime", new object[] {
                        timeZone}, callback, asyncState);
        }
        
        public string EndGetTime(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.worldtime-clock.com/webservices/GetTimeZoneListAsHTML", RequestNamespace="http://www.worldtime-clock.com/webservices", ResponseNamespace="http://www.worldtime-clock.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTimeZoneListAsHTML(string defaultTimeZone) {
            // The default zone is the only request parameter, and the result is unpacked the same
            // way as in GetTime.
            object[] results = this.Invoke("GetTimeZoneListAsHTML", new object[] {
                        defaultTimeZone});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetTimeZoneListAsHTML(string defaultTimeZone, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetTimeZoneListAsHTML", new object[] {
                        defaultTimeZone}, callback, asyncState);
        }
        
        public string EndGetTimeZoneListAsHTML(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
