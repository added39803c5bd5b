/*
 * Empty view presenter that adds nothing to ViewPresenter.
 */
using MinoLix.UIMgr;

namespace MinoLix.DropCeilings
{
    class DropCeillingSelectedView : ViewPresenter
    {
        
    }
}
