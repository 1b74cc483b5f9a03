/*
 * Exposes a ViewDataRegistry through a string indexer that reads and writes straight through to
 * it, and raises PropertyChanged after each write.
 */
using System.ComponentModel;
using System.Windows;

namespace MIVELIA.DrView.BFW.Mainframe.Core {
    public class DataMap : INotifyPropertyChanged {
        private ViewDataRegistry viewData;

        public DataMap() {

        }

        public DataMap(ViewDataRegistry reg) {
            this.viewData = reg;
        }

        public object this[string key] {
            get { return this.viewData[key]; }
            set {
                this.viewData[key] = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged() {
            // Every write reports the fixed property name "DataMap" rather than the key that was
            // set, so a listener learns that some entry changed but not which one.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("DataMap"));
        }
    }
}
