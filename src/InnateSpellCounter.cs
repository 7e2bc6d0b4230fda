/*
 * Tracks a current and a maximum use count for one spell. It raises change notifications and, once
 * a callback is set, passes itself to that callback whenever either count changes.
 */
using System;

namespace SpellViewer.ViewModel
{
    public class InnateSpellCounter: BaseViewModel
    {
        private Spell m_source;
        private int m_current;
        private int m_max;
        protected Action<InnateSpellCounter> m_update;

        public Spell Source
        {
            get { return m_source; }
            set
            {
                m_source = value;
                NotifyPropertyChanged("Source");
            }
        }

        public virtual int Current
        {
            get { return m_current; }
            set
            {
                m_current = value;
                NotifyPropertyChanged("Current");
                if (m_update != null) m_update(this); 
            }
        }

        public virtual int Max
        {
            get { return m_max; }
            set
            {
                m_max = value;
                NotifyPropertyChanged("Max");
                if (m_update != null) m_update(this); 
            }
        }

        /// <summary>
        /// Reads through Source, so it throws NullReferenceException while Source is null.
        /// </summary>
        public string ID { get { return this.Source.ID; } }

        /// <summary>
        /// Current and Max are set before m_update is assigned, so the initial values c and m do
        /// not trigger the callback during construction.
        /// </summary>
        public InnateSpellCounter(Action<InnateSpellCounter> update, Spell source, int c, int m)
        {
            this.Source = source;
            this.Current = c;
            this.Max = m;
            m_update = update;
        }

    }
}
