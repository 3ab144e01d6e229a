namespace dotNETApiForJiraLib.Jira.Analyse
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using dotNETApiForJiraLib.Atlassian;
    using dotNETApiForJiraLib.Jira.Data;

    /// <summary>
    /// This class analyses json values of the 
    /// <see cref="Transition"/> type.
    /// </summary>
    internal static class TransitionAnalyser
    {
        /// <summary>
        /// This method analyses the given JSON values and creates
        /// a <see cref="IEnumerable{T}"/> of <see cref="Transition"/> objects.
        /// </summary>
        /// <param name="doc">Values to analyse.</param>
        /// <returns>The transitions.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        public static IEnumerable<Transition> Analyse(XmlDocument doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // Null fields make each transition skip its "fields" element, so this overload reads
            // only id, name and target status.
            return PerformAnalysis(null, doc);
        }

        /// <summary>
        /// This method analyses the given JSON values and creates
        /// a <see cref="IEnumerable{T}"/> of <see cref="Transition"/> objects.
        /// </summary>
        /// <param name="fields">Set of available fields.</param>
        /// <param name="doc">Values to analyse.</param>
        /// <returns>The transitions.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="fields"/> is <c>null</c>.</exception>
        public static IEnumerable<Transition> Analyse(FieldsGlobal fields, XmlDocument doc)
        {
            // This overload requires the field set, since it is the one that reads each
            // transition's field metadata.
            if (fields == null)
            {
                throw new ArgumentNullException("fields");
            }

            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            return PerformAnalysis(fields, doc);
        }

        /// <summary>
        /// This method analyses the given json values and extracts
        /// the transitions.
        /// </summary>
        /// <param name="fields">Set of available fields.</param>
        /// <param name="doc">Response to analyse.</param>
        /// <returns>The transitions.</returns>
        private static IEnumerable<Transition> PerformAnalysis(FieldsGlobal fields, XmlDocument doc)
        {
            List<Transition> transitions = new List<Transition>();
            XmlNodeList xmlTransitions = doc.DocumentElement.SelectNodes("data/transitions");
            foreach (XmlNode xmlTransition in xmlTransitions)
            {
                AnalyseTransition(transitions, fields, xmlTransition);
            }

            return transitions;
        }

        /// <summary>
        /// Adds at most one transition. An element without an "id" child is skipped entirely, so
        /// the result can be shorter than the number of "transitions" elements.
        /// </summary>
        private static void AnalyseTransition(
            List<Transition> transitions,
            FieldsGlobal fields,
            XmlNode xmlRoot)
        {
            XmlNode xmlId = xmlRoot.SelectSingleNode("id");
            if (xmlId == null)
            {
                return;
            }

            Transition transition = new Transition();
            // Added to the list before the rest is filled in; later assignments still show in the
            // result because the list holds the same object.
            transitions.Add(transition);
            transition.Id = xmlId.InnerText;

            XmlNode xmlName = xmlRoot.SelectSingleNode("name");
            if (xmlName != null)
            {
                transition.Name = xmlName.InnerText;
            }

            XmlNode xmlPossibles = xmlRoot.SelectSingleNode("fields");
            // Both checks are needed: without the field set the metadata cannot be resolved, so
            // transitions read through the single-argument overload carry no fields.
            if (xmlPossibles != null && fields != null)
            {
                AnalyseFields(transition, fields, xmlPossibles);
            }

            XmlNode xmlTo = xmlRoot.SelectSingleNode("to");
            if (xmlTo != null)
            {
                // AnalyseTo fills the object already held in To rather than replacing it, so To
                // must be set when the transition is created.
                AnalyseTo(transition.To, xmlTo);
            }
        }

        private static void AnalyseFields(Transition t, FieldsGlobal fields, XmlNode xmlFieldRoot)
        {
            if (fields == null)
            {
                throw new ArgumentNullException("fields");
            }

            XmlNodeTransitionMetaField(t, fields, xmlFieldRoot);
        }

        private static void XmlNodeTransitionMetaField(Transition t, FieldsGlobal fields, XmlNode xmlFieldRoot)
        {
            // properties.
            XmlNodeList xmlFields = xmlFieldRoot.SelectNodes("*");
            // Every child element of "fields" is treated as one field entry.
            foreach (XmlNode xmlField in xmlFields)
            {
                // The factory lets the shared analyser create a TransitionMetaField, which is what
                // makes the cast hold. A null result skips the field, so its operations and
                // default flag are not read.
                TransitionMetaField meta = (TransitionMetaField)MetaFieldAnalyser.Analyse(
                    fields,
                    xmlField,
                    new MetaFieldAnalyser.CreateFn((f) => { return new TransitionMetaField(f); }));
                if (meta != null)
                {
                    t.Add(meta);

                    XmlNodeList operations = xmlField.SelectNodes("operations");
                    foreach (XmlNode operation in operations)
                    {
                        // Only the exact, case-sensitive texts "add", "remove" and "set" set a
                        // flag; anything else is ignored. Several operation entries can set
                        // several flags.
                        switch (operation.InnerText)
                        {
                            case "add":
                                meta.CanAdd = true;
                                break;
                            case "remove":
                                meta.CanRemove = true;
                                break;
                            case "set":
                                meta.CanSet = true;
                                break;
                        }
                    }

                    // Select XML node.
                    SelectXmlNode(xmlField, meta);
                }
            }
        }

        private static void SelectXmlNode(XmlNode xmlField, TransitionMetaField meta)
        {
            if (xmlField == null)
            {
                throw new ArgumentNullException("xmlField");
            }

            if (meta == null)
            {
                throw new ArgumentNullException("meta");
            }

            XmlNode node = xmlField.SelectSingleNode("hasDefaultValue");
            if (node != null)
            {
                // If the element is absent, the property keeps its default.
                meta.HasDefaultValue = node.InnerText.ToBool();
            }
        }

        private static void AnalyseTo(TransitionTo to, XmlNode xmlToRoot)
        {
            XmlNode xmlDescription = xmlToRoot.SelectSingleNode("description");
            if (xmlDescription != null)
            {
                to.Description = xmlDescription.InnerText;
            }

            XmlNode xmlName = xmlToRoot.SelectSingleNode("name");
            if (xmlName != null)
            {
                to.Name = xmlName.InnerText;
            }

            XmlNode xmlStatusCategory = xmlToRoot.SelectSingleNode("statusCategory");
            if (xmlStatusCategory != null)
            {
                to.StatusCategory = StatusCategoryAnalyser.Analyse(xmlStatusCategory);
            }
        }
    }
}
