/*
 * Pool of reusable forms. QueryForm hands out a released form if one is waiting and otherwise
 * creates and tracks a new one. ReleaseForm returns a tracked form to the pool, or, when
 * MaxCapacity forms are already waiting, stops tracking it and retires it through DeleteOldForm.
 * _UsableForms holds indexes into _Forms, so the two lists must always change together.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvroVio.UI
{
    [System.ComponentModel.DesignerCategory("Code")]
    public class FormFactory : System.ComponentModel.Component, IFormFactory
    {
        private List<Form> _Forms = null;
        private List<int> _UsableForms = null;
        private int _MaxCapacity;

        public int MaxCapacity
        {
            get { return _MaxCapacity; }
            set { _MaxCapacity = value; }
        }

        #region Initializations

        public FormFactory()
            : this(4)
        {
        }

        public FormFactory(int capacity) 
        {
            _Forms = new List<Form>(capacity);
            _UsableForms = new List<int>(capacity);
            _MaxCapacity = capacity;
        }

        #endregion

        public bool ContainsForm(Form form)
        {
            return _Forms.Contains(form);
        }

        public Form QueryForm()
        {
            Form form = null;

            if (_UsableForms.Count == 0)
            {
                form = AddNewForm();
            }
            else
            {
                // Takes the most recently released form first.
                form = _Forms[_UsableForms[_UsableForms.Count - 1]];
                _UsableForms.RemoveAt(_UsableForms.Count - 1);
            }

            if (form == null)
            {
                throw new InvalidOperationException("Unable to obtain a form.");
            }

            return form;
        }

        public void ReleaseForm(Form form)
        {
            int i = _Forms.IndexOf(form);

            // Forms this factory did not create are ignored.
            if (i >= 0)
            {
                // Example: with MaxCapacity 4 and four forms waiting, another release removes the
                // form at index i and shifts the waiting indexes above i down by one.
                if (_UsableForms.Count < _MaxCapacity)
                {
                    _UsableForms.Add(i);
                }
                else
                {
                    _Forms.RemoveAt(i);
                    // The kept indexes past the removed form move down with it.
                    for (int j = 0; j < _UsableForms.Count; j++)
                        if (_UsableForms[j] > i) _UsableForms[j]--;
                    DeleteOldForm(form);
                }
            }
        }

        protected virtual Form CreateNewForm()
        {
            return new Form();
        }

        protected virtual void DeleteOldForm(Form form)
        {
            form.Close();
        }

        private Form AddNewForm()
        {            
            Form f = CreateNewForm();

            // A null from CreateNewForm is not tracked, and QueryForm then throws.
            if (f != null)
            {
                _Forms.Add(f);
            }

            return f;
        }


    }
}
