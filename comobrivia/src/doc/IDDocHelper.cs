/*
 * Defines a serializable base class in which every method is a public virtual void member with an
 * empty body, so calling any of them on a plain instance does nothing. The class has no fields, so
 * instances share no state and the methods need no call order. Behaviour comes only from a
 * subclass overriding the methods it needs, while the rest keep this do-nothing default. Every
 * method except SetMainFrm and OnGetDNA takes an IDDocument as its first argument, and no argument
 * is read or written here.
 */
using System;

namespace com.obrivia.doc
{
    /// <summary>
    /// With no fields, serializing an instance records only its type. The attribute is not
    /// inherited, so a subclass must carry its own [Serializable] to be serialized the same way.
    /// </summary>
    [Serializable()]
    public class IDDocHelper
    {
        /// <summary>
        /// Both object arguments are dropped. An override that needs them later must store them in
        /// its own fields, since this class has none.
        /// </summary>
        public virtual void SetMainFrm(object mainfrm, object imdb)
        {
        }

        public virtual void OpenAttachmentForm(IDDocument d)
        {
        }

        /// <summary>
        /// The base leaves ris as the caller passed it, so the caller sees its own starting value
        /// unless an override assigns it.
        /// </summary>
        public virtual void ShowAttachment(IDDocument d, IDVariant Code, IDVariant ris)
        {
        }

        public virtual void GetAttachment(IDDocument d, IDVariant Code, IDVariant ris)
        {
        }

        /// <summary>
        /// The five values and ris pass through unused, so nothing is recorded and ris keeps its
        /// incoming value.
        /// </summary>
        public virtual void SetAttachment(IDDocument d, IDVariant AttType, IDVariant AttFile, IDVariant AttCode, IDVariant AttDescription, IDVariant ris)
        {
        }

        public virtual void DeleteAttachments(IDDocument d)
        {
        }

        public virtual void GetComment(IDDocument d, IDVariant Code, IDVariant Lang, IDVariant ComType, IDVariant ris)
        {
        }

        public virtual void SetComment(IDDocument d, IDVariant ComType, IDVariant ComLang, IDVariant ComText, IDVariant ComCode, IDVariant ris)
        {
        }

        public virtual void DeleteComments(IDDocument d)
        {
        }

        /// <summary>
        /// UserInfo, LockInfo and Result are not touched. Without an override, Result keeps
        /// whatever the caller put in it, and ReleaseLock below also does nothing.
        /// </summary>
        public virtual void GetLock(IDDocument d, IDVariant UserInfo, IDVariant LockInfo, IDVariant Result)
        {
        }

        public virtual void ReleaseLock(IDDocument d)
        {
        }

        /// <summary>
        /// Cancel is not changed here, so any cancel outcome rests on the value the caller passed
        /// in.
        /// </summary>
        public virtual void OnChangingProperty(IDDocument d, IDVariant PropIdx, IDVariant Cancel)
        {
        }

        public virtual void OnInserting(IDDocument d)
        {
        }

        public virtual void OnDeleting(IDDocument d)
        {
        }

        public virtual void OnUpdating(IDDocument d)
        {
        }

        public virtual void OnSelecting(IDDocument d)
        {
        }

        public virtual void OnAddChild(IDDocument d, IDCollection pColl, IDDocument NewChild)
        {
        }

        public virtual void OnRemoveChild(IDDocument d, IDCollection pColl, IDDocument RemovedChild)
        {
        }

        public virtual void OnBeginTrans(IDDocument d)
        {
        }

        public virtual void OnEndTrans(IDDocument d)
        {
        }

        /// <summary>
        /// Skip keeps its incoming value, and CollLoaded in AfterLoad is not altered.
        /// </summary>
        public virtual void BeforeLoad(IDDocument d, IDVariant Skip)
        {
        }

        public virtual void AfterLoad(IDDocument d, IDVariant AlreadyLoaded, IDArray CollLoaded)
        {
        }

        public virtual void BeforeLoadCollection(IDDocument d, IDDocument Parent, IDCollection Coll, IDVariant Skip)
        {
        }

        /// <summary>
        /// bError and bSkip are left as given, so the base reports neither an error nor a skip of
        /// its own.
        /// </summary>
        public virtual void OnValidate(IDDocument d, IDVariant Reason, IDVariant bError, IDVariant bSkip)
        {
        }

        /// <summary>
        /// bSkip, bCancel and Phase are unchanged, and AfterSave likewise leaves Cancel alone.
        /// </summary>
        public virtual void BeforeSave(IDDocument d, IDVariant bSkip, IDVariant bCancel, IDVariant Phase)
        {
        }

        public virtual void AfterSave(IDDocument d, IDVariant Cancel)
        {
        }

        /// <summary>
        /// SQLQuery and AddWC are not modified, so the query text the caller passed in is what it
        /// keeps.
        /// </summary>
        public virtual void OnSQLQuery(IDDocument d, IDVariant SQLQuery, IDVariant QryType, IDVariant AddWC)
        {
        }

        public virtual void AfterSQLQuery(IDDocument d, IDVariant SQLQuery, IDVariant QryType, IDCachedRowSet RS, IDVariant Error)
        {
        }

        public virtual void OnSaveXMLProp(IDDocument d, IDVariant IntPropName, IDVariant ExtPropName, IDVariant Value, IDVariant UseElem)
        {
        }

        public virtual void OnSaveXMLObj(IDDocument d, IDVariant IntObjName, IDVariant ExtObjName)
        {
        }

        public virtual void OnLoadXMLProp(IDDocument d, IDVariant IntPropName, IDVariant ExtPropName, IDVariant Value, IDVariant UseElem, IDVariant Cancel)
        {
        }

        public virtual void OnLoadXMLObj(IDDocument d, IDVariant IntObjName, IDVariant ExtObjName, IDVariant Cancel)
        {
        }

        /// <summary>
        /// Name, Icon and Tooltip in these three methods are left as passed, with no default filled
        /// in.
        /// </summary>
        public virtual void OnGetName(IDDocument d, IDVariant Name, IDVariant NameType, IDCollection CallerCollection, IDVariant CallerForm, IDVariant CallerFrame)
        {
        }

        public virtual void OnGetIcon(IDDocument d, IDVariant Icon, IDVariant IconType, IDCollection CallerCollection, IDVariant CallerForm, IDVariant CallerFrame)
        {
        }

        public virtual void OnGetTooltip(IDDocument d, IDVariant Tooltip, IDVariant TipType, IDCollection CallerCollection, IDVariant CallerForm, IDVariant CallerFrame)
        {
        }

        public virtual void OnClick(IDDocument d)
        {
        }

        public virtual void OnExpand(IDDocument d)
        {
        }

        public virtual void OnMayHaveChildren(IDDocument d, IDVariant HasChildren)
        {
        }

        public virtual void BeforeLookup(IDDocument d, IDVariant bSkip, IDVariant bCancel)
        {
        }

        public virtual void AfterLookup(IDDocument d)
        {
        }

        public virtual void OnGetValueSource(IDDocument d, IDCachedRowSet RS, IDVariant bSkip)
        {
        }

        /// <summary>
        /// RS and the IDVariant arguments are untouched, so any row set the caller supplied stays
        /// as it was.
        /// </summary>
        public virtual void OnGetLKE(IDDocument d, IDCachedRowSet RS, IDVariant ntry, IDVariant nullv, IDVariant bSkip, IDVariant bCancel, IDDocument CallerDoc)
        {
        }

        public virtual void OnDrop(IDDocument d, IDDocument SrcDoc, IDVariant shiftKey, IDVariant altKey, IDVariant controlKey, IDVariant bCancel)
        {
        }

        public virtual void OnInit(IDDocument d)
        {
        }

        public virtual void OnClear(IDDocument d)
        {
        }

        /// <summary>
        /// mdp is not modified, so its state after the call is whatever the caller set up.
        /// </summary>
        public virtual void OnGetNamedPropertyDefinition(IDDocument d, IDVariant NamedProp, DOMDProp mdp)
        {
        }

        public virtual void OnGetNamedPropertyValue(IDDocument d, IDVariant NamedProp, IDVariant ris)
        {
        }

        public virtual void OnSetNamedPropertyValue(IDDocument d, IDVariant NamedProp, IDVariant NewValue)
        {
        }

        public virtual void OnDuplicate(IDDocument d, IDDocument SrcDoc)
        {
        }

        public virtual void OnMissingDocument(IDDocument d, IDVariant position, IDCollection c)
        {
        }

        /// <summary>
        /// This is the only method whose single argument is an IDVariant. DNA keeps its incoming
        /// value.
        /// </summary>
        public virtual void OnGetDNA(IDVariant DNA)
        {
        }

        public virtual void OnShow(IDDocument d, IDVariant ClassName)
        {
        }

        public virtual void OnResyncClient(IDDocument d, IDCollection dColl, IDVariant ClientDomain, IDVariant LastSync, IDVariant bSkip, IDVariant dDocNumber)
        {
        }

        public virtual void OnChange(IDDocument d)
        {
        }

        /// <summary>
        /// Cancel keeps its incoming value. In OnWebAPIResponse, StatusCode, Content and MimeType
        /// are likewise left unchanged.
        /// </summary>
        public virtual void OnWebAPI(IDDocument d, IDVariant Cancel)
        {
        }

        public virtual void OnWebAPIResponse(IDDocument d, IDVariant StatusCode, IDVariant Content, IDVariant MimeType)
        {
        }

        /// <summary>
        /// SchemaName is returned to the caller exactly as passed.
        /// </summary>
        public virtual void GetSchemaName(IDDocument d, IDVariant SchemaName)
        {
        }
    }
}
