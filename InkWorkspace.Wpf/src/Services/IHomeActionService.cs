/*
 * Contract that carries out the action named by a HomeAction value.
 */
using InkWorkspace.Uwp.Enums;

namespace InkWorkspace.Wpf.Services
{
    public interface IHomeActionService
    {
        void InvokeHomeAction(HomeAction homeAction);
    }
}
