/*
 * Holds one room node entry for a bindable list: id, type, IP address text, tenant id, the COn,
 * MOn and V values, and favourite and selection flags. Each setter stores its value and raises a
 * notification under the property's name, without validation; Ipaddress is kept as plain text and
 * never parsed. IsSelected and IsRowSelected are separate flags that never update each other.
 * Clone makes a shallow copy. The class's own fields are strings, an int and bools, so the copy's
 * own values can change without affecting the original.
 */
using GalaSoft.MvvmLight;
using DorriVo.Entities.Ui;
using System;

namespace DorriVo.Entities.DTOs
{
    public class VcRoomNodesDto : ProfilePicInfo, ICloneable
    {
        #region private variable
        private string _id;
        private string _type;
        private string _ipaddress;
        private string _tenantId;
        private bool _isSelected;
        private string _cOn;
        private string _mOn;
        private int _v;
        private bool _isFavourite;
        private bool _isRowSelected;
        #endregion

        #region Public Property
        public string Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }
        public string Type
        {
            get { return _type; }
            set { _type = value; RaisePropertyChanged("Type"); }
        }

        public string Ipaddress
        {
            get { return _ipaddress; }
            set { _ipaddress = value; RaisePropertyChanged("Ipaddress"); }
        }
        public string TenantId
        {
            get { return _tenantId; }
            set { _tenantId = value; RaisePropertyChanged("TenantId"); }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }
        public string COn
        {
            get { return _cOn; }
            set { _cOn = value; RaisePropertyChanged("COn"); }
        }
        public string MOn
        {
            get { return _mOn; }
            set { _mOn = value; RaisePropertyChanged("MOn"); }
        }
        public int V
        {
            get { return _v; }
            set { _v = value; RaisePropertyChanged("V"); }
        }
        public bool IsFavourite
        {
            get { return _isFavourite; }
            set { _isFavourite = value; RaisePropertyChanged("IsFavourite"); }
        }

        public bool IsRowSelected
        {
            get { return _isRowSelected; }
            set { _isRowSelected = value; RaisePropertyChanged("IsRowSelected"); }
        }
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion

    }
}
