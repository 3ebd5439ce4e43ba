using System;

namespace Belvovia
{
    // InitializeManager calls these one after another on its GameObjects; each calls back when it is done.
    public interface InitializerAwake
    {
        void InitAwake(Action callback);
    }

    public interface InitializerStart
    {
        void InitStart(Action callback);
    }
}
