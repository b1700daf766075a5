// Stand-in for RAGE Plugin Hook's native calls: each call is written out, and its
// out-parameters are left as they were.
using System.Dynamic;
using System.Linq;

namespace Rage.Native
{
    public static class NativeFunction
    {
        public static dynamic Natives { get; } = new NativeCaller();

        private class NativeCaller : DynamicObject
        {
            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                Game.Write("Native", binder.Name + "(" + string.Join(", ", args.Select(arg => arg is IHandleable ? "#" + ((IHandleable)arg).Handle : arg)) + ")");
                result = null;
                return true;
            }
        }
    }
}
