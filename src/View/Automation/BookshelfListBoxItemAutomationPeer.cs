/*
 * Gives each bookshelf item its automation name from the AutoName of the TagVO it wraps. The
 * constructor casts the item, so an item of any other type throws when its peer is created.
 */
using DE.Model.Utils;
using DE.Model.VO;
using DE.ViewModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace DE.View.Automation
{
    public class BookshelfListBoxItemAutomationPeer : ListBoxItemAutomationPeer
    {
        private TagVO tagVO;
        public BookshelfListBoxItemAutomationPeer(object owner, ListBoxAutomationPeer listBoxAP)
            : base(owner, listBoxAP)
        {
            tagVO = (TagVO)owner;
        }


        protected override string GetNameCore()
        {
           
            return  tagVO.AutoName;
        }
    }
}
