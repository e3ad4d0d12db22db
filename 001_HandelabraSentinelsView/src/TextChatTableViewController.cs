/*
 * Serves TextChatManager.Messages to a TableView as rows. Each callback indexes the message
 * sequence by row. Notifications get a fixed height, and chat messages are measured by laying
 * their text into a hidden label. One of three cell prefabs is chosen by the message kind and
 * whether the local player sent it.
 */
using System.Linq;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

namespace Handelabra.Sentinels.View
{
    public class TextChatTableViewController : MonoBehaviour, ITableViewDataSource
    {
        #region ITableViewDataSource Implementation
        public int GetNumberOfRowsForTableView(TableView tableView)
        {
            int count = MultiplayerManager.Instance.TextChatManager.Messages.Count();
            return count;
        }

        /// <summary>
        /// A row past the end gets PaddingHeight, which is 0. Notifications get 26. A message whose
        /// label has a preferredHeight of 38 gets 38 + 50 = 88.
        /// </summary>
        public float GetHeightForRowInTableView(TableView tableView, int row)
        {
            float height = PaddingHeight;

            TextChatMessage message = MultiplayerManager.Instance.TextChatManager.Messages.ElementAtOrDefault(row);
            if (message != null)
            {
                height = MessageCellMinimumHeight;
                if (message is TextChatNotification)
                {
                    height = NotificationCellHeight;
                }
                else
                {
                    // The measurement matches a cell only as far as this label's width and font
                    // match the cell's message label.
                    HeightCalculatorLabel.text = message.Message;
                    height = HeightCalculatorLabel.preferredHeight + MessageHeightPadding;
                }
            }
            
            return height;
        }

        public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
        {
            // Unlike the height callback, ElementAt throws for a row past the end.
            TextChatMessage message = MultiplayerManager.Instance.TextChatManager.Messages.ElementAt(row);

            TextChatMessageCell cellPrefab;
            if (message is TextChatNotification)
            {
                cellPrefab = NotificationCellPrefab;
            }
            else if (message.PlayerID == MultiplayerManager.LocalPlayerID)
            {
                cellPrefab = LocalMessageCellPrefab;
            }
            else
            {
                cellPrefab = RemoteMessageCellPrefab;
            }

            // Cells are pooled by each prefab's reuse identifier. A fresh instance is activated
            // explicitly.
            TextChatMessageCell cell = tableView.GetReusableCell(cellPrefab.reuseIdentifier) as TextChatMessageCell;
            if (cell == null)
            {
                cell = Instantiate(cellPrefab);
                cell.gameObject.SetActive(true);
            }

            // The name is reset on each use because a reused cell can move to a different row.
            cell.name = cell.reuseIdentifier + row;
            cell.ConfigureWithMessage(message);

            return cell;
        }
        #endregion
        
        #region Startup
        private void Awake()
        {
            TableView.dataSource = this;
        }
		#endregion
        
        #region Properties
        public TextChatMessageCell LocalMessageCellPrefab;
        public TextChatMessageCell RemoteMessageCellPrefab;
        public TextChatMessageCell NotificationCellPrefab;
        
        public TableView TableView;
        public Text HeightCalculatorLabel;
        #endregion

        #region Fields
        private const float PaddingHeight = 0f;
        private const float MessageCellMinimumHeight = 44f;
        private const float NotificationCellHeight = 26f;
        private const float MessageHeightPadding = 50f;
        #endregion
    }
}
