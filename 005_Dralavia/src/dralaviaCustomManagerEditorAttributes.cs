/*
 * Marks a class, at most once and not inherited by subclasses, with the Type it edits; the
 * constructor stores that type and IsEditorFor reads or replaces it.
 */
using System;
using UnityEngine;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class dralaviaCustomManagerEditorAttributes : System.Attribute
    {
        private Type theEditorFors;


        /// <summary>
        /// Declaration attribure.
        /// This is an editor for..
        /// </summary>
        public dralaviaCustomManagerEditorAttributes(Type isEditorFor)
        {
            theEditorFors = isEditorFor;
        }


        public Type IsEditorFor
        {
            get { return theEditorFors; }
            set { theEditorFors = value; }
        }
    }
