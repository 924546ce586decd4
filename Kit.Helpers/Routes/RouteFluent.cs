/*
 * Fluent wrapper around a Route. Each Need/With method writes a constraint, default or data token
 * into the wrapped Route and returns the same wrapper, so calls chain. The HTTP method is kept as
 * one constraint under the key "httpMethod", so the last NeedHttp* call replaces any earlier one
 * (one with required false sets nothing), and the IsMethod* checks and GetMethod read that same
 * entry back. Route must be assigned before any method is called, because every member
 * dereferences it.
 */
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Constraints;
using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace Kit.Helpers.Routes
{
    public class RouteFluent: IEndPointFluent<RouteFluent>
    {
        public Route Route { get; set; }

        public RouteFluent NeedHttpGet(bool required = true)
        {
            if (required) Route.Constraints.SetByKey("httpMethod", new HttpMethodRouteConstraint("GET"));
            return this;
        }

        /// <summary>
        /// Tests POST, PUT and DELETE in that order and falls back to GET. A route with no method
        /// constraint therefore also reports "GET", while IsMethodGet returns false for it.
        /// </summary>
        public string GetMethod()
        {
            
            if (IsMethodPost()) return "POST";
            else if (IsMethodPut()) return "PUT";
            else if (IsMethodDelete()) return "DELETE";
            else return "GET";
        }

        /// <summary>
        /// True only when no NeedHttp* call (or WithConstraints entry under "httpMethod") has been
        /// made on this route.
        /// </summary>
        public bool IsMethodNotSpecified() => !Route.Constraints.ContainsKey("httpMethod");

        public bool IsMethodGet()
        {
            if (!Route.Constraints.ContainsKey("httpMethod")) return false;
            // Returns false when no method was set. Otherwise it asks the stored
            // HttpMethodRouteConstraint whether "GET" is among its allowed methods.
            return (Route.Constraints.GetByKey("httpMethod") as HttpMethodRouteConstraint).AllowedMethods.Contains("GET");
        }

        public RouteFluent NeedHttpPost(bool required = true)
        {
            if (required) Route.Constraints.SetByKey("httpMethod", new HttpMethodRouteConstraint("POST"));
            return this;
        }

        public bool IsMethodPost()
        {
            if (!Route.Constraints.ContainsKey("httpMethod")) return false;
            // A constraint built by NeedHttpPost lists only "POST", so this is true exactly when
            // that call was the last one to set the method.
            return (Route.Constraints.GetByKey("httpMethod") as HttpMethodRouteConstraint).AllowedMethods.Contains("POST");
        }

        public RouteFluent NeedHttpPut(bool required = true)
        {
            if (required) Route.Constraints.SetByKey("httpMethod", new HttpMethodRouteConstraint("PUT"));
            return this;
        }

        public bool IsMethodPut()
        {
            if (!Route.Constraints.ContainsKey("httpMethod")) return false;
            return (Route.Constraints.GetByKey("httpMethod") as HttpMethodRouteConstraint).AllowedMethods.Contains("PUT");
        }

        public RouteFluent NeedHttpDelete(bool required = true)
        {
            if (required) Route.Constraints.SetByKey("httpMethod", new HttpMethodRouteConstraint("DELETE"));
            return this;
        }

        public bool IsMethodDelete()
        {
            if (!Route.Constraints.ContainsKey("httpMethod")) return false;
            return (Route.Constraints.GetByKey("httpMethod") as HttpMethodRouteConstraint).AllowedMethods.Contains("DELETE");
        }

        public RouteFluent NeedSecurityKey(string securityKeyName)
        {
            // The name goes into the data tokens, not the constraints, so it plays no part in
            // matching. It only travels with the route for code that reads
            // DataTokens["APP_SecurityKeyName"].
            Route.DataTokens["APP_SecurityKeyName"] = securityKeyName;
            return this;
        }

        public RouteFluent WithBody(bool required = true)
        {
            // Stored under the fixed key "withBody", so calling this again replaces the earlier
            // BodyConstraint rather than adding a second one.
            Route.Constraints.SetByKey("withBody", new BodyConstraint(required));
            return this;
        }

        public RouteFluent ForbidForReadonly(bool value = true)
        {
            // Read back by RouteHelper_Extensions.GetForbidForReadonly, which treats a missing
            // token as false.
            Route.DataTokens["forbidForReadonly"] = value;
            return this;
        }

        public RouteFluent WithDefaults(object defaults)
        {
            if (defaults is null) return this;
            // The anonymous object's properties become key/value pairs. Add throws on a key
            // already present, for example "controller" or "action", which AddRoute has already
            // set.
            foreach (var item in new RouteValueDictionary(defaults)) Route.Defaults.Add(item.Key, item.Value);
            return this;
        }
        public RouteFluent WithConstraints(object constraints)
        {
            if (constraints is null) return this;
            // Every value must be an IRouteConstraint or the cast throws. SetByKey lets a later
            // value replace an existing one under the same key.
            foreach (var item in new RouteValueDictionary(constraints)) Route.Constraints.SetByKey(item.Key, (IRouteConstraint)item.Value);
            return this;
        }

        public RouteFluent WithNamespaces(string[] namespaces)
        {
            if (namespaces is null) return this;
            // The whole array is stored as one token, replacing any earlier list rather than
            // merging with it.
            Route.DataTokens["Namespaces"] = namespaces;
            return this;
        }

        public RouteFluent WithDataTokens(object dataTokens)
        {
            if (dataTokens is null) return this;
            // The indexer overwrites existing tokens, unlike WithDefaults, which throws on a
            // duplicate key.
            foreach (var item in new RouteValueDictionary(dataTokens)) Route.DataTokens[item.Key] = item.Value;
            return this;
        }


    }
}
