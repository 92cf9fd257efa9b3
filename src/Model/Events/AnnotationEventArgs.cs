/*
 * Carries an AnnotationVO with an event; the annotation is set once in the constructor and can
 * only be read afterward.
 */
using System;
using DE.Model.VO;

namespace DE.Model.Events
{
    public class AnnotationEventArgs : EventArgs
    {
        AnnotationVO _annotation;

        public AnnotationEventArgs(AnnotationVO annotation)
        {
            Annotation = annotation;
        }

        public AnnotationVO Annotation
        {
            get { return this._annotation; }
            private set { this._annotation = value; }
        }
    }
}
