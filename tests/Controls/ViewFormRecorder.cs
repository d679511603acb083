using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Base.Interfaces;

namespace Tests.Controls
{
    /// <summary>
    /// A window as the controls see it: keeps the commands sent to it by name, gives '.' as the
    /// decimal character and the empty value for every other call.
    /// </summary>
    internal class ViewFormRecorder : RealProxy
    {
        public readonly List<string> Commands = new List<string>();

        public ViewFormRecorder()
            : base(typeof(IViewForm))
        {
        }

        public IViewForm View
        {
            get { return (IViewForm)GetTransparentProxy(); }
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            MethodInfo method = (MethodInfo)call.MethodBase;
            object result = null;
            if (method.Name == "SendCommand" && call.ArgCount == 1 && call.Args[0] is string)
                Commands.Add((string)call.Args[0]);
            else if (method.Name == "GetCharData")
                result = '.';
            else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                result = Activator.CreateInstance(method.ReturnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
