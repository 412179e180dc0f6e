// Row selection helpers that ListParentPage's grids call.
function ApplySelectRowStyle(row, selected) { if (row) row.className = selected || row.checked ? 'selected' : ''; }
function ApplySelectRowsStyle(grid) {
  var boxes = SelectCheckBoxes(grid);
  for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) boxes[i].onclick();
}
function SelectCheckBoxes(grid) {
  var boxes = [], inputs = grid ? grid.getElementsByTagName('input') : [];
  for (var i = 0; i < inputs.length; i++) if (inputs[i].getAttribute('selectCheckBox') == 'true') boxes.push(inputs[i]);
  return boxes;
}
function InTableCheckAll(box, grid) {
  var boxes = SelectCheckBoxes(grid);
  for (var i = 0; i < boxes.length; i++) { boxes[i].checked = box.checked; boxes[i].onclick(); }
}
function InTableApplyCheckboxSelectionChecks(grid) {
  var boxes = SelectCheckBoxes(grid);
  for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) return true;
  return false;
}
function GetSelectedCheckBoxTagValues(grid, tag) {
  var values = [], boxes = SelectCheckBoxes(grid);
  for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) values.push(boxes[i].getAttribute(tag));
  return values.join(';');
}
